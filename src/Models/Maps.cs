/*
 * Mirrors a Google Geocoding API reply: a status string and results, each with a formatted address
 * and components tagged by their types list.
 */
using System.Collections.Generic;

namespace SistemaDeFarmaciasAPI.Models
{
    public class Maps
    {
        public string status { get; set; }
        public List<MapsResult> results { get; set; }
    }

    public class MapsResult
    {
        public string formatted_address { get; set; }
        public List<AddressComponent> address_components { get; set; }
    }

    public class AddressComponent
    {
        public string long_name { get; set; }
        public string short_name { get; set; }
        public List<string> types { get; set; }
    }
}
