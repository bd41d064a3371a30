using System;
using System.Net;

namespace SistemaDeFarmaciasAPI.Services
{
    public class FarmaciaService
    {
        internal static string GetFarmacias(string url)
        {
            // A failed download throws, so that callers report the failure and don't read its message as the feed.
            String result;
            using (var client = new WebClient())
            {
                result = client.DownloadString(url);
            }

            return result;
        }

    }
}
