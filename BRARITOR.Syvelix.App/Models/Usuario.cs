using Realms;

namespace BRARITOR.Syvelix.App.Models
{
    /// <summary>
    /// The signed-in user, as the server's Auth answer gives it; kept in Realm so a restart keeps
    /// the session.
    /// </summary>
    public class Usuario : RealmObject
    {
        [PrimaryKey]
        public int id { get; set; }

        public string nombre { get; set; }

        public string apellidos { get; set; }

        public bool calificaStand { get; set; }

        public int grupoJuezId { get; set; }

        public string appCenterId { get; set; }

        public string deviceSo { get; set; }
    }
}
