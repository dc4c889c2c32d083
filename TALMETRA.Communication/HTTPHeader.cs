/*
 * Only compile-time string constants, in three groups: the request methods with the HTTP/1.1
 * version for the request line, path segments joined with '/' into paths such as /settings/log/q1,
 * and header names with the application/json and Basic values.
 */
namespace TALMETRA.Communication {
    /// <summary>
    /// The words the device's HTTP-style requests are built from.
    /// </summary>
    public static class HTTPHeader {

        /// <summary>
        /// Because these are const, their values are compiled into every assembly that uses them,
        /// so a change reaches that assembly only when it is rebuilt.
        /// </summary>
        public const string METHOD_GET = "GET";
        public const string METHOD_PUT = "PUT";
        public const string METHOD_POST = "POST";
        public const string METHOD_DELETE = "DELETE";
        public const string HTTP_VERSION = "HTTP/1.1";

        public const string SETTINGS = "settings";
        public const string INFO = "info";
        public const string LOG = "log";
        public const string DATES = "dates";
        public const string COMMAND = "command";

        public const string CONTENT_TYPE = "Content-Type";
        public const string HOST = "Host";
        public const string AUTHORIZATION = "Authorization";
        public const string USER_AGENT = "User-Agent";
        public const string ACCEPT = "Accept";
        public const string CONTENT_LENGTH = "Content-Length";
        public const string APPLICATION_JSON = "application/json";
        public const string BASIC = "Basic";

    }
}
