namespace Scada.Web.Models;

/// <summary>
/// Represents the result of a web API method.
/// </summary>
public class ApiResult
{
    /// <summary>
    /// Gets or sets a value indicating whether the method succeeded.
    /// </summary>
    public bool IsSuccess { get; set; }

    /// <summary>
    /// Gets or sets the error message.
    /// </summary>
    public string Message { get; set; } = "";

    /// <summary>
    /// Creates a successful result.
    /// </summary>
    public static ApiResult Success() => new() { IsSuccess = true };

    /// <summary>
    /// Creates a successful result with the data.
    /// </summary>
    public static ApiResult<T> Success<T>(T data) => ApiResult<T>.Success(data);

    /// <summary>
    /// Creates a failed result with the error message.
    /// </summary>
    public static ApiResult Fail(string message) => new() { Message = message };
}

/// <summary>
/// Represents the result of a web API method that returns data.
/// </summary>
public class ApiResult<T>
{
    /// <summary>
    /// Gets or sets a value indicating whether the method succeeded.
    /// </summary>
    public bool IsSuccess { get; set; }

    /// <summary>
    /// Gets or sets the error message.
    /// </summary>
    public string Message { get; set; } = "";

    /// <summary>
    /// Gets or sets the data.
    /// </summary>
    public T? Data { get; set; }

    /// <summary>
    /// Creates a successful result with the data.
    /// </summary>
    public static ApiResult<T> Success(T data) => new() { IsSuccess = true, Data = data };

    /// <summary>
    /// Creates a failed result with the error message.
    /// </summary>
    public static ApiResult<T> Fail(string message) => new() { Message = message };
}
