// Stand-in for Cloudinary's image upload API (https://api.cloudinary.com): checks the signed form, keeps the PNG and serves it back.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Servers
{
    public static class CloudinaryServer
    {
        public const string Origin = "https://api.cloudinary.com";
        public static Dictionary<string, string> Accounts = new Dictionary<string, string>();
        public static Dictionary<string, byte[]> Images = new Dictionary<string, byte[]>();

        public static void Serve()
        {
            Player.Serve(Origin, Handle);
        }

        static LocalResponse Handle(LocalRequest request)
        {
            byte[] png;
            if (request.Method == "GET" && Images.TryGetValue(request.Path, out png))
            {
                return new LocalResponse(200, png);
            }
            Match m = Regex.Match(request.Path, "^/v1_1/([^/?]+)/image/upload$");
            if (request.Method != "POST" || !m.Success)
            {
                return new LocalResponse(404, new byte[0]);
            }
            Dictionary<string, byte[]> form = Form(request);
            string secret;
            if (!form.ContainsKey("file") || !Accounts.TryGetValue(Field(form, "api_key"), out secret)
                || Field(form, "signature") != Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes("timestamp=" + Field(form, "timestamp") + secret))).ToLowerInvariant())
            {
                return new LocalResponse(401, Encoding.UTF8.GetBytes("{\"error\": {\"message\": \"Invalid Signature\"}}"));
            }
            string path = "/" + m.Groups[1].Value + "/image/upload/" + (Images.Count + 1) + ".png";
            Images[path] = form["file"];
            // Cloudinary's reply also carries secure_url, public_id and more, where this one has
            // only url.
            return new LocalResponse(200, Encoding.UTF8.GetBytes("{\"url\": \"" + Origin + path + "\"}"));
        }

        static string Field(Dictionary<string, byte[]> form, string name)
        {
            byte[] value;
            return form.TryGetValue(name, out value) ? Encoding.UTF8.GetString(value) : "";
        }

        static Dictionary<string, byte[]> Form(LocalRequest request)
        {
            Dictionary<string, byte[]> form = new Dictionary<string, byte[]>();
            string type = "";
            foreach (KeyValuePair<string, string> h in request.Headers)
            {
                if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    type = h.Value;
                }
            }
            int b = type.IndexOf("boundary=");
            if (b < 0 || request.Body == null)
            {
                return form;
            }
            foreach (string part in Encoding.Latin1.GetString(request.Body).Split("--" + type.Substring(b + 9).Trim('"')))
            {
                int end = part.IndexOf("\r\n\r\n");
                Match name = end < 0 ? Match.Empty : Regex.Match(part.Substring(0, end), "\\bname=\"([^\"]*)\"");
                if (name.Success)
                {
                    string content = part.Substring(end + 4);
                    form[name.Groups[1].Value] = Encoding.Latin1.GetBytes(content.EndsWith("\r\n") ? content.Substring(0, content.Length - 2) : content);
                }
            }
            return form;
        }
    }
}
