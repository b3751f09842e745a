// Stand-in for ElleLix.Scripting: a compiled client script and the extension that lists the
// external namespaces it uses.
using System.Collections.Generic;
using System.Linq;

namespace ElleLix.Scripting
{
    public interface IClientScript
    {
        string Name { get; }

        /// <summary>Namespaces the script imports, each with the full name of its assembly.</summary>
        IList<KeyValuePair<string, string>> Imports { get; }
    }

    public static class ScriptExtensions
    {
        /// <summary>Namespace and assembly of each import that is not from the core library.</summary>
        public static (string, string)[] GetExternalNamespacesUsed(IClientScript script)
        {
            return script.Imports
                .Where(i => !i.Value.StartsWith("mscorlib", System.StringComparison.OrdinalIgnoreCase))
                .Select(i => (i.Key, i.Value))
                .ToArray();
        }
    }
}
