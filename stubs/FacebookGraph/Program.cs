// A stand-in for Facebook's sign-in dialog and Graph API: one user, codes and tokens that it makes itself.
// dotnet run --project stubs/FacebookGraph -- PORT FIRST_NAME
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

namespace FacebookGraph
{
    /// <summary>
    /// Redirects at once with a new code, with no sign-in page and no check of client_id, unlike
    /// Facebook's dialog, which asks the user to sign in first.
    /// </summary>
    public static class Program
    {
        public static readonly string UserId = Random.Shared.NextInt64(100000000000000, 999999999999999).ToString();

        public static void Main(string[] args)
        {
            Dictionary<string, string> user = new Dictionary<string, string> { ["id"] = UserId, ["first_name"] = args[1] };
            HashSet<string> codes = new HashSet<string>();
            HashSet<string> tokens = new HashSet<string>();

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add($"http://localhost:{args[0]}/");
            listener.Start();
            Console.WriteLine($"Facebook stand-in on http://localhost:{args[0]}/, user id {UserId}, first name {args[1]}");

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                var query = context.Request.QueryString;
                HttpListenerResponse response = context.Response;
                object body = null;

                switch (context.Request.Url.AbsolutePath)
                {
                    case "/v14.0/dialog/oauth":
                        string code = Guid.NewGuid().ToString("N");
                        codes.Add(code);
                        response.Redirect($"{query["redirect_uri"]}?code={code}");
                        break;
                    case "/v14.0/oauth/access_token" when codes.Remove(query["code"] ?? ""):
                        string token = Guid.NewGuid().ToString("N");
                        // Tokens here are never dropped, whatever expires_in says, unlike
                        // Facebook, where they expire.
                        tokens.Add(token);
                        body = new { access_token = token, token_type = "bearer", expires_in = 5184000 };
                        break;
                    case "/v14.0/me" when tokens.Contains(query["access_token"] ?? ""):
                        body = (query["fields"] ?? "").Split(',').Where(user.ContainsKey).ToDictionary(field => field, field => user[field]);
                        break;
                    default:
                        response.StatusCode = 400;
                        body = new { error = new { message = "Invalid code, token or path", type = "OAuthException" } };
                        break;
                }

                byte[] buffer = Encoding.UTF8.GetBytes(body == null ? "" : JsonSerializer.Serialize(body));
                response.OutputStream.Write(buffer, 0, buffer.Length);
                response.Close();
            }
        }
    }
}
