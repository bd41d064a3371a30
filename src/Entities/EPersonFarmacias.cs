/*
 * Join row linking one Person, by personId, to one EFarmacia, by cod_farmacia.
 */
using System;

namespace SistemaDeFarmaciasAPI.Entities
{
    public class EPersonFarmacias
    {
        public int personId { get; set; }
        public String cod_farmacia { get; set; }
        public Person Person { get; set; }
        public EFarmacia EFarmacia { get; set; }
    }
}
