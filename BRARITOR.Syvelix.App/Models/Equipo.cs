/*
 * Realm-persisted team with its name, alias, person in charge, a linked position object and a
 * ProductoSinc text field.
 */
using Realms;

namespace BRARITOR.Syvelix.App.Models
{
    [Preserve(AllMembers = true)]
    public class Equipo : RealmObject
    {
        [PrimaryKey]
        [Preserve]
        public int Id { get; set; }

        [Preserve]
        public string Nombre { get; set; }

        [Preserve]
        public string Alias { get; set; }

        [Preserve]
        public string Responsable { get; set; }

        /// <summary>
        /// Realm stores this as a link to another object, and it may be null.
        /// </summary>
        [Preserve]
        public Posicion PosicionNav { get; set; }

        /// <summary>
        /// Realm does not store this flag, so it exists only on the in-memory instance.
        /// </summary>
        [Ignored]
        public bool Calificado { get; set; }

        [Preserve]
        public string ProductoSinc { get; set; }
    }
}
