namespace CodeGen.Support
{
    using System.Collections.Generic;
    using System.Linq;
    
    /// <summary>
    /// Tracks type annotations used in generated Python code.
    /// </summary>
    internal class TypingImportTracker
    {
        private readonly HashSet<string> typingNames = new HashSet<string>();
        
        /// <summary>
        /// Mark that a typing construct is being used.
        /// </summary>
        public void AddTypingName(string name)
        {
            this.typingNames.Add(name);
        }
        
        /// <summary>
        /// Get all used typing constructs.
        /// </summary>
        public IEnumerable<string> GetTypingNames()
        {
            return this.typingNames.OrderBy(x => x);
        }
        
        /// <summary>
        /// Renders import statement for used typing constructs.
        /// </summary>
        public string BuildTypingImport()
        {
            if (!this.typingNames.Any())
                return null;
                
            return $"from typing import {string.Join(", ", this.typingNames.OrderBy(x => x))}";
        }
        
        /// <summary>
        /// Check if we have any typing imports to render.
        /// </summary>
        public bool HasTypingNames()
        {
            return this.typingNames.Any();
        }
        
        /// <summary>
        /// Clears all tracking. Called between file renders.
        /// </summary>
        public void ClearTypingNames()
        {
            // Called from PythonModelRenderer.ResetState, so typing names never carry over into
            // the next module.
            this.typingNames.Clear();
        }
    }
}
