// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.

namespace Prireto.Common.Core;

/// <summary>
/// Holds the factories of Response<T>; on this base class they do not clash with the settable
/// Success of Response<T>.
/// </summary>
public class ResponseBase<T>
{
    public static Response<T> Success(T value, string message, string source) => new() { Success = true, Value = value, Message = message, Source = source };

    /// <summary>
    /// Like Success, for an answer that is not an error but tells the caller something, such as
    /// "not found".
    /// </summary>
    public static Response<T> Info(T value, string message, string source) => new() { Success = true, Value = value, Message = message, Source = source };

    public static Response<T> Error(T value, string message, string source) => new() { Success = false, Value = value, Message = message, Source = source };

    public static Response<T> Error(string message, string source) => new() { Success = false, Message = message, Source = source };
}

/// <summary>
/// The outcome of a service call: whether it succeeded, its value, and a message naming its source.
/// </summary>
public class Response<T> : ResponseBase<T>
{
    public new bool Success { get; set; }
    public T? Value { get; set; }
    public string Message { get; set; } = string.Empty;
    public string Source { get; set; } = string.Empty;
}
