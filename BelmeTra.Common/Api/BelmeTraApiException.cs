using System.Net;

namespace BelmeTra.Common.Api;

/// <summary>
/// Thrown by <see cref="BelmeTraApi"/> when the server returns a non-2xx
/// response. Carries the HTTP status and the error message.
///
/// Callers can check <see cref="StatusCode"/> to decide how to react to
/// the failure.
///
/// If your callers want to catch typed errors instead of base
/// <see cref="Exception"/>, this is the type to match on.
/// </summary>
public sealed class BelmeTraApiException : Exception
{
    /// <summary>
    /// Holds the server's HTTP status, never the exception message, so callers can branch on codes
    /// such as 404.
    /// </summary>
    public HttpStatusCode StatusCode { get; }

    /// <summary>
    /// Status comes after message in the parameter order.
    /// </summary>
    public BelmeTraApiException(string message, HttpStatusCode status)
        : base(message)
    {
        StatusCode = status;
    }
}
