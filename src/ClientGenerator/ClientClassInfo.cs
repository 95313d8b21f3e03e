using System;
using EvteNia.Http.Shared;

namespace ClientGenerator;

/// <summary>
/// Service class details exposed to custom method naming rules.
/// </summary>
internal class ClientClassInfo : IHttpClientClass
{
    /// <summary>
    /// A null name is rejected so naming rules can rely on Name being set.
    /// </summary>
    public ClientClassInfo(string name)
    {
        Name = name ?? throw new ArgumentNullException(nameof(name));
    }

    public string Name { get; }
}
