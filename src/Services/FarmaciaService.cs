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
            catch (WebException ex)
            {
                // The exception message is returned in place of the response body, with nothing to
                // tell the two apart.
                return ex.Message;
            }


        }

    }
}
