/*
 * Links an action, by its int Id, to a role, by a string id.
 */
namespace SistemaDeFarmaciasAPI.Entities
{
    public class EActionRole
    {
        public int IdAction { get; set; }
        public string IdRole { get; set; }
    }
}
