// Stand-in for the hero vote web server (vote-api.example): answers the current vote from vote.xml and a
// blank PNG for each hero image, unless a test says otherwise.
using System.IO;
using System.Text.Json;
using System.Xml;
using UnityEngine;

namespace UnityStub.Servers
{
    public static class VoteServer
    {
        public const string Host = "vote-api.example";

        private const string VoteInfoPath = "/prod/getVoteInfo";
        private const string ImagesPath = "/prod/images/";

        // Test setter: the answer to every hero image request in place of its image (null: the image).
        public static WebResponse StubImageAnswer;

        public static void Register()
        {
            WebServers.Register(Host, Handle);
        }

        public static void ResetStub()
        {
            StubImageAnswer = null;
        }

        private static WebResponse Handle(WebRequestInfo request)
        {
            if (request.Method != "GET")
            {
                return new WebResponse { Status = 405, Text = string.Empty };
            }
            if (request.Path == VoteInfoPath)
            {
                return new WebResponse { Text = VoteInfoJson() };
            }
            if (request.Path.StartsWith(ImagesPath) && request.Path.EndsWith(".png"))
            {
                return StubImageAnswer ?? new WebResponse { Bytes = new Texture2D(1, 1).EncodeToPNG() };
            }
            return new WebResponse { Status = 404, Text = string.Empty };
        }

        private static string VoteInfoJson()
        {
            XmlDocument doc = new XmlDocument();
            using (Stream stream = typeof(VoteServer).Assembly.GetManifestResourceStream("UnityEngine.Servers.vote.xml"))
            {
                doc.Load(stream);
            }
            XmlElement vote = doc.DocumentElement;
            XmlNodeList characters = vote.GetElementsByTagName("character");
            using (MemoryStream buffer = new MemoryStream())
            {
                using (Utf8JsonWriter json = new Utf8JsonWriter(buffer))
                {
                    json.WriteStartObject();
                    json.WriteBoolean("isVoteOn", bool.Parse(vote.GetAttribute("isVoteOn")));
                    json.WriteBoolean("isVoteEnd", bool.Parse(vote.GetAttribute("isVoteEnd")));
                    json.WriteString("voteEndedMsg", vote["voteEndedMsg"].InnerText);
                    for (int i = 0; i < 2; ++i)
                    {
                        XmlElement character = (XmlElement)characters[i];
                        string id = character.GetAttribute("id");
                        json.WriteStartObject("character" + i);
                        json.WriteString("id", id);
                        json.WriteString("name", character.GetAttribute("name"));
                        json.WriteString("image", "https://" + Host + ImagesPath + id + ".png");
                        json.WriteEndObject();
                    }
                    json.WriteEndObject();
                }
                return System.Text.Encoding.UTF8.GetString(buffer.ToArray());
            }
        }
    }
}
