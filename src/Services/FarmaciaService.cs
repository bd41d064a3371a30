using System;
using System.Net;

namespace SistemaDeFarmaciasAPI.Services
{
    public class FarmaciaService
    {
        internal static string GetFarmacias(string url)
        {
            try
            {
                String result;
                using (var client = new WebClient())
                {
                    result = client.DownloadString(url);
                }

                return result;
            }
            catch (WebException)
            {
                // Rethrown, so that callers report the failure and don't read its message as the feed.
                throw;
            }


        }

    }
}
