/*
 * Talks to an OpenID provider. getToken exchanges an authorization code for a token at
 * host/openid/token, and getUserInfo uses that token to fetch the user's profile from
 * host/openid/userinfo. Logout calls a given URL. The first two methods deserialize JSON replies
 * with Json.NET and wrap other failures in ClaveUnicaException, while Logout reports its outcome
 * as a string instead of throwing.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SistemaDeFarmaciasAPI.Controllers;
using SistemaDeFarmaciasAPI.Exceptions;
using SistemaDeFarmaciasAPI.Models;

namespace SistemaDeFarmaciasAPI.Services
{
    public class ClaveUnicaService
    {
        public static TokenResponse getToken(string host, string code, string state, string clientId, string clientSecret, string redirectUri, ILogger<ClaveUnica> _logger)
        {
            try
            {
                var url = host + "/openid/token";

                // Parameters are collected in a query-string collection so that ToString yields a
                // URL-encoded form body, which matches the form content type set on the client.
                var param = HttpUtility.ParseQueryString(string.Empty);
                param.Add("client_id", clientId);
                param.Add("client_secret", clientSecret);
                param.Add("redirect_uri", redirectUri);
                param.Add("grant_type", "authorization_code");
                param.Add("code", code);
                param.Add("state", state);

                string json;

                using (var client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";

                    _logger.LogInformation("Sending to " + host);
                    _logger.LogInformation("Host: " + url);
                    _logger.LogInformation("Headers: ");
                    for (var i = 0; i < client.Headers.Count; ++i)
                    {
                        _logger.LogInformation("    " + client.Headers.GetKey(i) + ": \"" + client.Headers.Get(i) + "\"");
                    }
                    _logger.LogInformation("Body: ");
                    var bodyLines = param.ToString().Split("&");
                    foreach (var item in bodyLines)
                    {
                        // The request is logged line by line with client_secret masked as ***,
                        // while code, state and the other values are written as sent.
                        _logger.LogInformation("    " + (item.StartsWith("client_secret=") ? "client_secret=***" : item));
                    }

                        try
                        {
                            // UploadString sends a POST, and a successful reply is parsed directly
                            // as TokenResponse.
                            json = client.UploadString(url, param.ToString());
                            return JsonConvert.DeserializeObject<TokenResponse>(json);
                        }
                        catch (WebException ex)
                        {
                            using var resp = ex.Response;
                            // An HTTP error reply with a body is read and also parsed as
                            // TokenResponse, so callers get the provider's error fields rather
                            // than an exception. When there is no response, the exception text is
                            // parsed instead, and any failure there goes to the outer catch.
                            json = resp == null ? ex.ToString() : new System.IO.StreamReader(resp.GetResponseStream()).ReadToEnd();
                            _logger.LogError(json);

                            return JsonConvert.DeserializeObject<TokenResponse>(json);
                        }

                }
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);
                throw new ClaveUnicaException("Ocurrio un error al obtener el token de clave única", e);

            };
                  
        }

        public static UserClaveUnica getUserInfo(string host, string token, ILogger<ClaveUnica> _logger)
        {
            try
            {
                var url = host + "/openid/userinfo";

                var param = HttpUtility.ParseQueryString(string.Empty);

                string json;
                using (var client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;

                    // The userinfo request is a POST with an empty form body and the token in a
                    // Bearer Authorization header; the raw JSON reply is logged before parsing.
                    json = client.UploadString(url, param.ToString());
                }

                _logger.LogInformation(json);

                return JsonConvert.DeserializeObject<UserClaveUnica>(json);
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);
                throw new ClaveUnicaException("Ocurrio un error al obtener la informacion del Usuario de clave única", e);

            };

        }

        public static async Task<string> Logout(string url)
        {
            try
            {
                using HttpClient client = new HttpClient();

                HttpResponseMessage response = await client.GetAsync(url);

                // Returns the status code name, such as OK or NotFound, because GetAsync does not
                // throw on error statuses; a connection-level HttpRequestException returns its
                // message instead.
                return response.StatusCode.ToString();
            }
            catch (HttpRequestException ex)
            {
                return ex.Message;
            }


        }
    }
}
