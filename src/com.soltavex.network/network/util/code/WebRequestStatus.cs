namespace SoltaVex.Core
{
    // Category of a web request's outcome (see UnityWebRequestExtensions.GetResponseCategory)
    public enum WebRequestStatus
    {
        Unsent,
        Success,
        Redirection,
        ClientError,
        ServerError,
        SystemError,
        UnknownError
    }
}
