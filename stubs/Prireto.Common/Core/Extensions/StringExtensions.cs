// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.

namespace Prireto.Common.Core.Extensions;

public static class StringExtensions
{
    public static string OrEmpty(this string? value) => value ?? string.Empty;

    /// <summary>
    /// Applies each rule as a replacement of its key by its value, in the order of the rules.
    /// </summary>
    public static string Normalize(this string value, IDictionary<string, string> rules, bool ignoreCase = false)
    {
        var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
        return rules.Aggregate(value, (text, rule) => text.Replace(rule.Key, rule.Value, comparison));
    }
}
