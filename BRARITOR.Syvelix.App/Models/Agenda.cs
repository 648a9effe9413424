/*
 * Local Realm record, keyed by Id, for a time window with optional start and end values, an
 * activation flag, and links to a judge group, position group and product.
 */
using Realms;

namespace BRARITOR.Syvelix.App.Models
{
    public class Agenda : RealmObject
    {
        [PrimaryKey]
        public int Id { get; set; }

        public double? HoraInicio { get; set; }

        public double? HoraFin { get; set; }

        public bool? Activada { get; set; }

        public GrupoJuez GrupoJuez { get; set; }

        public GrupoPosicion GrupoPosicion { get; set; }

        public Producto Producto { get; set; }
    }
}
