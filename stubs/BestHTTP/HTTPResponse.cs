// Stand-in for BestHTTP's HTTPResponse: the status, headers and body of the real answer a request got.
using System.Collections.Generic;
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        // Header names are kept lower-case, as BestHTTP does.
        private readonly Dictionary<string, List<string>> headers;

        internal HTTPResponse(int statusCode, string message, Dictionary<string, List<string>> headers, byte[] data)
        {
            StatusCode = statusCode;
            Message = message;
            this.headers = headers;
            Data = data;
        }

        public int StatusCode { get; private set; }

        public string Message { get; private set; }

        public byte[] Data { get; private set; }

        /// <summary>2xx, and 304 (not modified), as BestHTTP counts it.</summary>
        public bool IsSuccess
        {
            get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; }
        }

        public string DataAsText
        {
            get { return Data == null ? string.Empty : Encoding.UTF8.GetString(Data); }
        }

        public string GetFirstHeaderValue(string name)
        {
            List<string> values;
            if (!headers.TryGetValue(name.ToLowerInvariant(), out values) || values.Count == 0)
                return null;
            return values[0];
        }

        public bool HasHeaderWithValue(string headerName, string value)
        {
            List<string> values;
            if (!headers.TryGetValue(headerName.ToLowerInvariant(), out values))
                return false;
            foreach (var v in values)
                if (string.Equals(v, value, System.StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }
    }
}
