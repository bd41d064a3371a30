namespace SistemaDeFarmaciasAPI.Models
{
    public class CargaIndividualMedicamento
    {
        public string cod_tfc { get; set; }
        public string cod_farmacia { get; set; }
        // Text, so that an empty field keeps the stored value.
        public string precio { get; set; }
        public string stock { get; set; }
    }
}
