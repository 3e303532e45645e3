// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.

namespace Prireto.Common.Core.Extensions;

public static class ListExtensions
{
    /// <summary>
    /// Orders the items whose key is a whole number first, by that number, then the others by key.
    /// </summary>
    public static IList<T> OrderByNumberFirst<T>(IEnumerable<T> list, Func<T, string> key)
    {
        long? Number(T item) => long.TryParse(key(item), out var number) ? number : null;

        return list.OrderBy(x => Number(x) is null).ThenBy(Number).ThenBy(key, StringComparer.OrdinalIgnoreCase).ToList();
    }
}
