/*
 * Sorts a UnityWebRequest into a WebRequestStatus from its done and error flags and, on error,
 * from the status code expected in the first three characters of its error text.
 */
using UnityEngine;
using UnityEngine.Networking;
using SoltaVex.Core;

public static class UnityWebRequestExtensions 
{

    public static WebRequestStatus GetResponseCategory(this UnityWebRequest self)
    {
        int httpResponseCode = -1;

        if (!self.isDone && !self.isError)
        {
            return WebRequestStatus.Unsent;
        }

        if (!self.isError)
        {
            return WebRequestStatus.Success;
        }

        // "404 Not Found" parses to 404, giving ClientError; error text shorter than three
        // characters makes Substring throw.
        if (!int.TryParse(self.error.Substring(0, 3), out httpResponseCode))
        {
            return WebRequestStatus.SystemError;
        }

        if (httpResponseCode < 400)
        {
            return WebRequestStatus.Redirection;
        }

        if (httpResponseCode < 500)
        {
            return WebRequestStatus.ClientError;
        }

        if (httpResponseCode < 600)
        {
            return WebRequestStatus.ServerError;
        }

        return WebRequestStatus.UnknownError;
    }

}
