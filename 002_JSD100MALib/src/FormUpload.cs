/*
 * Builds a multipart/form-data body in memory and posts it with a basic Authorization header,
 * returning the server's response. MultipartFormDataPost picks a fresh boundary and hands the
 * dictionary to GetMultipartFormData. That method turns each entry into one part delimited by the
 * boundary, while Write encodes header text as UTF-8 into the same stream that receives raw file
 * bytes. The whole body is built before the request is opened, so ContentLength can be set to its
 * exact byte count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace JSD100MALib
{
    /// <summary>
    /// Posts files and fields to a web page as multipart/form-data, as a browser form does.
    /// </summary>
    public static class FormUpload
    {
        public class FileParameter
        {
            public byte[] File { get; set; }
            public string FileName { get; set; }
            public string ContentType { get; set; }

            public FileParameter(byte[] file, string fileName, string contentType)
            {
                File = file;
                FileName = fileName;
                ContentType = contentType;
            }
        }

        /// <summary>
        /// Sends the parameters to url; authorization is the Base64 user:password of a basic
        /// login. A FileParameter value goes as a file part, anything else as a text field.
        /// </summary>
        public static HttpWebResponse MultipartFormDataPost(string url, string authorization, string userAgent, Dictionary<string, object> parameters)
        {
            // The boundary must not occur inside any part. The "N" format gives 32 hex digits
            // without hyphens, so each call gets a new delimiter.
            string boundary = "----------" + Guid.NewGuid().ToString("N");
            byte[] body = GetMultipartFormData(parameters, boundary);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.UserAgent = userAgent;
            request.Headers.Add("Authorization", "Basic " + authorization);
            // The declared length must match the bytes written to the request stream. It is
            // counted in bytes after UTF-8 encoding, not in characters.
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            // The caller owns the returned response and must dispose it. HttpWebRequest throws
            // WebException for error status codes rather than returning them here.
            return (HttpWebResponse)request.GetResponse();
        }

        private static byte[] GetMultipartFormData(Dictionary<string, object> parameters, string boundary)
        {
            MemoryStream body = new MemoryStream();
            foreach (KeyValuePair<string, object> param in parameters)
            {
                // `as` yields null for any value that is not a FileParameter, so that entry
                // becomes a text field. A null value formats as empty text.
                FileParameter file = param.Value as FileParameter;
                // A text part carries its value right after the blank line. A file part's header
                // ends with the blank line so the raw bytes can follow it. Names are inserted
                // unescaped.
                string header = file != null
                    ? String.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n",
                        boundary, param.Key, file.FileName, file.ContentType)
                    : String.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}",
                        boundary, param.Key, param.Value);
                Write(body, header);
                if (file != null)
                {
                    body.Write(file.File, 0, file.File.Length);
                }
                // The CRLF ends each part's content before the next delimiter line.
                Write(body, "\r\n");
            }
            // The closing delimiter carries two trailing hyphens. With an empty dictionary, the
            // body is only this line.
            Write(body, "--" + boundary + "--\r\n");
            return body.ToArray();
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
