/*
 * Holds a point and a radius, all as unparsed text.
 */
namespace SistemaDeFarmaciasAPI.Models
{
    public class Geolocalizacion
    {
        public string lat { get; set; }
        public string lon { get; set; }
        public string radius { get; set; }
    }
}
