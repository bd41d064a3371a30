/*
 * Downloads the map data at a URL as a string. A WebException is logged and turned into a null
 * return, so callers must check for null instead of catching.
 */
using System;
using System.Net;
using Microsoft.Extensions.Logging;
using SistemaDeFarmaciasAPI.Controllers;

namespace SistemaDeFarmaciasAPI.Services
{
    public class MapService
    {
        internal static string GetMaps(string url, ILogger<MapController> _logger)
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
                _logger.LogError(ex.Message);

                return null;
            }


        }

    }
}
