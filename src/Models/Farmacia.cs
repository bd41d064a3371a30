/*
 * Holds one pharmacy record with every field as text, including latitude and longitude, which
 * callers must parse.
 */
namespace SistemaDeFarmaciasAPI.Models
{
    public class Farmacia
    {
        public string local_id { get; set; }
        public string local_nombre { get; set; }
        public string local_direccion { get; set; }
        public string local_telefono { get; set; }
        public string comuna_nombre { get; set; }
        public string local_lat { get; set; }
        public string local_lng { get; set; }
    }
}
