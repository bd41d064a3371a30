/*
 * A named action with an order number and a group label.
 */
namespace SistemaDeFarmaciasAPI.Entities
{
    public class EAction
    {
        public int Id { get; set; }
        public string name { get; set; }
        public int order { get; set; }
        public string group { get; set; }
    }
}
