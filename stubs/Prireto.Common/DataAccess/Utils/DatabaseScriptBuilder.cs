// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.
using System.Reflection;
using Prireto.Common.DataAccess.Domain;

namespace Prireto.Common.DataAccess.Utils;

/// <summary>
/// Collects the .sql files embedded in an assembly, in the order of their resource names.
/// </summary>
public class DatabaseScriptBuilder(Assembly assembly)
{
    public IList<DatabaseScriptFile> Build()
    {
        return assembly.GetManifestResourceNames()
            .Where(name => name.EndsWith(".sql", StringComparison.OrdinalIgnoreCase))
            .Order(StringComparer.Ordinal)
            .Select(name =>
            {
                using var reader = new StreamReader(assembly.GetManifestResourceStream(name)!);
                return new DatabaseScriptFile { Name = name, Content = reader.ReadToEnd() };
            })
            .ToList();
    }
}
