// Stand-in for the feedback service the app posts to (https://feedback.example:8090): it keeps each JSON message it gets.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Servers
{
    public static class FeedbackServer
    {
        public const string Origin = "https://feedback.example:8090";
        public static List<(string Path, string Json)> Messages = new List<(string Path, string Json)>();

        public static void Serve()
        {
            Player.Serve(Origin, request =>
            {
                if (request.Method != "POST" || !request.Path.StartsWith("/appFeedback/service/feedback/application/"))
                {
                    return new LocalResponse(404, new byte[0]);
                }
                Messages.Add((request.Path, Encoding.UTF8.GetString(request.Body)));
                return new LocalResponse(200, new byte[0]);
            });
        }
    }
}
