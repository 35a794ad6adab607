/*
 * Holds the JSON field names for the request envelope's id and payload and for the status field
 * read from replies.
 */
namespace DorsaLor.Network.HttpRequest
{
    class Constants
    {
        internal const string REQUEST_STATUS = "status";

        internal const string REQUEST_TOKEN = "token";
        internal const string REQUEST_REQID = "reqid";
        internal const string REQUEST_COMMAND = "command";
        internal const string REQUEST_DATA = "data";
    }
}
