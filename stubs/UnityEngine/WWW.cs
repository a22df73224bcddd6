// Stand-in for Unity's WWW and WWWForm: requests go to handlers the player serves on this machine (Player.Serve); other hosts fail.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public class LocalRequest
    {
        public string Method;
        public string Path;
        public Dictionary<string, string> Headers;
        public byte[] Body;
    }

    public class LocalResponse
    {
        public int Status;
        public byte[] Body;

        public LocalResponse(int status, byte[] body)
        {
            Status = status;
            Body = body;
        }
    }

    public static partial class Player
    {
        internal static Dictionary<string, Func<LocalRequest, LocalResponse>> localServers = new Dictionary<string, Func<LocalRequest, LocalResponse>>();

        public static void Serve(string origin, Func<LocalRequest, LocalResponse> handler)
        {
            localServers[new Uri(origin).GetLeftPart(UriPartial.Authority)] = handler;
        }

        public static void ClearServers()
        {
            localServers.Clear();
        }
    }

    public class WWW : IDisposable
    {
        byte[] body = new byte[0];
        string err;
        int frame = Player.frame;

        public WWW(string url) : this(url, null, new Dictionary<string, string>())
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        /// <summary>
        /// The handler runs at once inside the constructor, and its result is only exposed once
        /// Player.frame passes the creation frame. Unity's WWW fetches over the network in the
        /// background.
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Uri uri = new Uri(url);
            Func<LocalRequest, LocalResponse> handler;
            if (Player.localServers.TryGetValue(uri.GetLeftPart(UriPartial.Authority), out handler))
            {
                LocalRequest request = new LocalRequest { Method = postData == null ? "GET" : "POST", Path = uri.PathAndQuery, Headers = new Dictionary<string, string>(headers), Body = postData };
                LocalResponse response = handler(request);
                body = response.Body ?? body;
                if (response.Status < 200 || response.Status > 299)
                {
                    string reason = Enum.IsDefined(typeof(HttpStatusCode), response.Status) ? Regex.Replace(((HttpStatusCode)response.Status).ToString(), "(?<=[a-z])(?=[A-Z])", " ") : "";
                    err = (response.Status + " " + reason).Trim();
                }
            }
            else
            {
                err = "Could not resolve host: " + uri.Host + " (this machine has no network)";
            }
        }

        public string url { get; private set; }
        public bool isDone { get { return Player.frame > frame; } }
        public string error { get { return isDone ? err : null; } }
        public byte[] bytes { get { return isDone ? body : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        // Lets the downloaded data go.
        public void Dispose()
        {
            body = new byte[0];
        }
    }

    public class WWWForm
    {
        List<string> names = new List<string>(), fileNames = new List<string>(), types = new List<string>();
        List<byte[]> values = new List<byte[]>();
        string boundary;
        bool containsFiles;

        public WWWForm()
        {
            const string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
            System.Random random = new System.Random();
            char[] b = new char[40];
            for (int i = 0; i < b.Length; i++)
            {
                b[i] = chars[random.Next(chars.Length)];
            }
            boundary = new string(b);
        }

        public void AddField(string fieldName, string value)
        {
            names.Add(fieldName);
            values.Add(Encoding.UTF8.GetBytes(value));
            fileNames.Add(null);
            types.Add("text/plain; charset=\"utf-8\"");
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            containsFiles = true;
            names.Add(fieldName);
            values.Add(contents);
            fileNames.Add(fileName ?? fieldName + ".dat");
            types.Add(mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = containsFiles ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                MemoryStream s = new MemoryStream();
                for (int i = 0; i < names.Count; i++)
                {
                    if (containsFiles)
                    {
                        string head = "\r\n--" + boundary + "\r\nContent-Type: " + types[i] + "\r\nContent-disposition: form-data; name=\"" + names[i] + "\""
                            + (fileNames[i] == null ? "" : "; filename=\"" + fileNames[i] + "\"") + "\r\n\r\n";
                        Write(s, head);
                        s.Write(values[i], 0, values[i].Length);
                    }
                    else
                    {
                        Write(s, (i > 0 ? "&" : "") + WebUtility.UrlEncode(names[i]) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(values[i])));
                    }
                }
                if (containsFiles)
                {
                    Write(s, "\r\n--" + boundary + "--\r\n");
                }
                return s.ToArray();
            }
        }

        static void Write(Stream s, string text)
        {
            byte[] b = Encoding.UTF8.GetBytes(text);
            s.Write(b, 0, b.Length);
        }
    }
}
