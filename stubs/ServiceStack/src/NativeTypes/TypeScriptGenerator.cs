// Stand-in for ServiceStack's TypeScript native types, written from this project's callers (AppHost
// maps byte[] to "Uint8Array"): not ServiceStack's own code. This host serves no native-types or
// metadata pages, so the table is kept for whoever generates TypeScript from the DTOs.
using System.Collections.Generic;

namespace ServiceStack.NativeTypes.TypeScript
{
    public static class TypeScriptGenerator
    {
        /// <summary>The TypeScript type to emit for a service's return type, keyed by .NET type name.</summary>
        public static Dictionary<string, string> ReturnTypeAliases { get; } = new Dictionary<string, string>();
    }
}
