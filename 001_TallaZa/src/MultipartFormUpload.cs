using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

/// <remarks>http://stackoverflow.com/questions/566462/upload-files-with-httpwebrequest-multipart-form-data</remarks>
public static class MultipartFormUpload
{
    private static readonly Encoding encoding = Encoding.UTF8;

    public class FileParameter
    {
        public byte[] File { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }

        public FileParameter(byte[] file) : this(file, null) { }

        public FileParameter(byte[] file, string filename) : this(file, filename, null) { }

        public FileParameter(byte[] file, string filename, string contenttype)
        {
            File = file;
            FileName = filename;
            ContentType = contenttype;
        }
    }

    /// <summary>
    /// Builds a fresh boundary per call from a GUID, so it is unlikely to occur inside any
    /// parameter value or file bytes.
    /// </summary>
    public static HttpWebResponse MultipartFormDataPost(string postUrl, Dictionary<string, object> postParameters)
    {
        string formDataBoundary = String.Format("----------{0:N}", Guid.NewGuid());
        string contentType = "multipart/form-data; boundary=" + formDataBoundary;

        // The body is built fully in memory first so its exact length is known for ContentLength
        // before the request is opened.
        byte[] formData = GetMultipartFormData(postParameters, formDataBoundary);

        return PostForm(postUrl, "LSBuildTool", contentType, formData);
    }

    private static HttpWebResponse PostForm(string postUrl, string userAgent, string contentType, byte[] formData)
    {
        HttpWebRequest request = WebRequest.Create(postUrl) as HttpWebRequest;

        if (request == null)
        {
            // WebRequest.Create returns a non-HTTP request for other URI schemes, and the cast
            // then yields null.
            throw new NullReferenceException("request is not a http request");
        }

        // Set up the request properties.
        request.Method = "POST";
        request.ContentType = contentType;
        request.UserAgent = userAgent;
        request.CookieContainer = new CookieContainer();
        // ContentLength must equal the bytes written below, or the request fails when the stream
        // is closed or the response is read.
        request.ContentLength = formData.Length;

        using (Stream requestStream = request.GetRequestStream())
        {
            requestStream.Write(formData, 0, formData.Length);
            requestStream.Close();
        }

        // GetResponse throws WebException for error status codes, so a returned response has a
        // success status.
        return request.GetResponse() as HttpWebResponse;
    }

    /// <summary>
    /// Writes each parameter as one part. FileParameter values go out as raw bytes and every other
    /// value is written with its ToString, encoded as UTF-8.
    /// </summary>
    private static byte[] GetMultipartFormData(Dictionary<string, object> postParameters, string boundary)
    {
        Stream formDataStream = new System.IO.MemoryStream();
        bool needsCLRF = false;

        foreach (var param in postParameters)
        {
            // Thanks to feedback from commenters, add a CRLF to allow multiple parameters to be added.
            // Skip it on the first parameter, add it to subsequent parameters.
            if (needsCLRF)
                formDataStream.Write(encoding.GetBytes("\r\n"), 0, encoding.GetByteCount("\r\n"));

            // Every part except the first gets a leading CRLF, so parts never end with one. The
            // footer supplies the CRLF before the final boundary.
            needsCLRF = true;

            if (param.Value is FileParameter)
            {
                FileParameter fileToUpload = (FileParameter)param.Value;

                // Add just the first part of this param, since we will write the file data directly to the Stream
                string header = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\";\r\nContent-Type: {3}\r\n\r\n",
                    boundary,
                    param.Key,
                    fileToUpload.FileName ?? param.Key,
                    fileToUpload.ContentType ?? "application/octet-stream");

                formDataStream.Write(encoding.GetBytes(header), 0, encoding.GetByteCount(header));

                // Write the file data directly to the Stream, rather than serializing it to a string.
                formDataStream.Write(fileToUpload.File, 0, fileToUpload.File.Length);
            }
            else
            {
                string postData = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}",
                    boundary,
                    param.Key,
                    param.Value);

                formDataStream.Write(encoding.GetBytes(postData), 0, encoding.GetByteCount(postData));
            }
        }

        // Add the end of the request.  Start with a newline
        string footer = "\r\n--" + boundary + "--\r\n";
        formDataStream.Write(encoding.GetBytes(footer), 0, encoding.GetByteCount(footer));

        // Dump the Stream into a byte[]
        formDataStream.Position = 0;

        // The cast to int limits the form to 2 GB. MemoryStream.Read returns the whole buffer in
        // one call.
        byte[] formData = new byte[formDataStream.Length];
        formDataStream.Read(formData, 0, formData.Length);
        formDataStream.Close();

        return formData;
    }
}
