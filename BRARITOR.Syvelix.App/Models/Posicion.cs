/*
 * A Realm-stored position, unique by its Id primary key, holding an Identificador and a
 * GrupoPosicionId.
 */
using Realms;

namespace BRARITOR.Syvelix.App.Models
{
    public class Posicion : RealmObject
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Identificador { get; set; }

        public int GrupoPosicionId { get; set; }
    }
}
