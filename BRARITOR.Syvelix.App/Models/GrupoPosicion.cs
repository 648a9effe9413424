/*
 * Realm-persisted position group that holds only an integer key and a text identifier.
 */
using Realms;

namespace BRARITOR.Syvelix.App.Models
{
    [Preserve(AllMembers = true)]
    public class GrupoPosicion : RealmObject
    {
        [PrimaryKey]
        [Preserve]
        public int Id { get; set; }

        [Preserve]
        public string Identificador { get; set; }
    }
}
