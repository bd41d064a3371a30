/*
 * Keeps only the access token from an OAuth token reply.
 */
namespace SistemaDeFarmaciasAPI.Models
{
    public class TokenResponse
    {
        public string access_token { get; set; }
    }
}
