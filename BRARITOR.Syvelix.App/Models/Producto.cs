/*
 * A Realm-stored product, unique by its Id primary key, with a name and two image strings.
 */
using Realms;

namespace BRARITOR.Syvelix.App.Models
{
    public class Producto : RealmObject
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Nombre { get; set; }

        public string ProductoImg { get; set; }

        public string MarcaImg { get; set; }
    }
}
