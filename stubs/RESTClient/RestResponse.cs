// Stand-in for the REST client library's responses (not served by any registry), written from the
// callers here: a finished request's status, text and error.
using System.Net;

namespace RESTClient
{
    public class Response
    {
        public Response(string url, HttpStatusCode statusCode, string errorMessage, string content)
        {
            Url = url;
            StatusCode = statusCode;
            ErrorMessage = errorMessage;
            Content = content;
        }

        public string Url { get; private set; }
        public HttpStatusCode StatusCode { get; private set; }
        public string ErrorMessage { get; private set; }
        public string Content { get; private set; }
        public bool IsError { get { return !string.IsNullOrEmpty(ErrorMessage) || (int)StatusCode >= 400 || StatusCode == 0; } }
    }

    public class RestResponse : Response
    {
        public RestResponse(string url, HttpStatusCode statusCode, string errorMessage, string content) : base(url, statusCode, errorMessage, content) { }
    }
}
