/*
 * Holds FastApi generation switches on top of ClientSettings, keeping the inherited Mode in step
 * with PydanticModels: Plain by default, Pydantic when enabled.
 */
using ClientGenerator;
using ClientGenerator.Core;
using ClientGenerator.Models;

namespace Options
{
    /// <summary>
    /// Options used when generating Python FastApi code.
    /// </summary>
    internal class FastApiOptions : ClientSettings
    {
        private bool pydanticModels;

        public FastApiOptions()
        {
            Mode = ClientMode.Plain;
        }

        public bool PydanticModels
        {
            get => pydanticModels;
            set
            {
                pydanticModels = value;
                // Setting false returns Mode to Plain, overwriting any other mode.
                Mode = value ? ClientMode.Pydantic : ClientMode.Plain;
            }
        }

        public bool FastApiValidation { get; set; }
    }
}
