using System.Linq;
using Mono.Cecil;

namespace APIUpdater.Framework
{
    public static class TypeReferenceExtensions
    {
        // The name as C# writes a reference to the type, without its namespace: Pair`2 gives Pair<TFirst, TSecond>.
        public static string AsUnqualifiedCSharpTypeReferenceName(this TypeReference type)
        {
            if (!type.HasGenericParameters)
                return type.Name;

            return $"{type.Name.Split('`')[0]}<{string.Join(", ", type.GenericParameters.Select(p => p.Name))}>";
        }
    }
}
