// Stand-in for the game's web server (api.game-server.example): registers players, restores them and checks
// purchase receipts against those the IAP stand-in issued.
using System;
using System.Text;
using System.Text.Json;

namespace UnityStub.Servers
{
    public static class GameServer
    {
        public const string Host = "api.game-server.example";

        private const string ApiKey = "API_KEY_PLACEHOLDER";
        private const string PrivateKey = "PRIVATE_KEY_PLACEHOLDER";

        private static int _lastPlayer;

        public static void Register()
        {
            WebServers.Register(Host, Handle);
        }

        public static void ResetStub()
        {
            _lastPlayer = 0;
        }

        private static WebResponse Handle(WebRequestInfo request)
        {
            string key;
            if (!request.Headers.TryGetValue("x-custom-auth", out key) || key != ApiKey)
            {
                return Answer(401, "error", "unauthorized");
            }
            // Repeated slashes in the path count as one, as the web server in front merges them.
            string path = request.Path;
            while (path.Contains("//"))
            {
                path = path.Replace("//", "/");
            }
            if (request.Method == "GET" && path == "/v1/iap/player")
            {
                _lastPlayer++;
                return Answer(200, "new", "player-" + _lastPlayer.ToString("D6"));
            }
            if (request.Method == "GET" && path == "/v1/iap/restore")
            {
                if (VerifiedPlayer(request) == null)
                {
                    return Answer(401, "error", "unknown player");
                }
                return Answer(200, "ok", string.Empty);
            }
            if (request.Method == "POST" && path == "/v1/iap/verify")
            {
                string receipt;
                request.Form.TryGetValue("receipt", out receipt);
                return new WebResponse { Text = StubStore.RedeemReceipt(receipt) ? "true" : "false" };
            }
            return Answer(404, "error", "not found");
        }

        // The player whose private credentials the request carries (base64 of "<id>_<private key>"), or null.
        private static string VerifiedPlayer(WebRequestInfo request)
        {
            string auth;
            if (!request.Headers.TryGetValue("x-cutom-private-auth", out auth))
            {
                return null;
            }
            string decoded;
            try
            {
                decoded = Encoding.UTF8.GetString(Convert.FromBase64String(auth));
            }
            catch (FormatException)
            {
                return null;
            }
            string suffix = "_" + PrivateKey;
            if (!decoded.EndsWith(suffix) || decoded.Length == suffix.Length)
            {
                return null;
            }
            return decoded.Substring(0, decoded.Length - suffix.Length);
        }

        private static WebResponse Answer(int status, string state, string data)
        {
            return new WebResponse
            {
                Status = status,
                Text = "{\"status\":" + JsonSerializer.Serialize(state) + ",\"data\":" + JsonSerializer.Serialize(data) + "}"
            };
        }
    }
}
