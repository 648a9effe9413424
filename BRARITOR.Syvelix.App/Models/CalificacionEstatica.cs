/*
 * Realm-persisted record of one judge's scores for a team's product on six criteria, with the
 * product, team and judge linked only by integer ids. Flags record whether scoring is done and
 * whether the record has been synchronized.
 */
using Realms;
using System;

namespace BRARITOR.Syvelix.App.Models
{
    /// <summary>
    /// Keeps every member from being stripped by the linker, since Realm reaches these properties
    /// only through reflection.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class CalificacionEstatica : RealmObject
    {
        /// <summary>
        /// Realm does not generate keys, so callers must supply a distinct id.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        public int Id { get; set; }

        [Preserve]
        public float PunteoSabor { get; set; }

        [Preserve]
        public float PunteoTextura { get; set; }

        [Preserve]
        public float PunteoJugosidad { get; set; }

        [Preserve]
        public float PunteoAspecto { get; set; }

        [Preserve]
        public float PunteoOriginalidad { get; set; }

        [Preserve]
        public float PunteoPresentacion { get; set; }

        [Preserve]
        public bool Calificado { get; set; }

        [Preserve]
        public DateTimeOffset? FechaHoraCalificacion { get; set; }

        [Preserve]
        public int ProductoId { get; set; }

        [Preserve]
        public int EquipoId { get; set; }

        [Preserve]
        public int JuezId { get; set; }

        [Preserve]
        public bool Sincronizado { get; set; }

        public CalificacionEstatica()
        {
            PunteoSabor = 0;
            PunteoTextura = 0;            
            PunteoOriginalidad = 0;
            PunteoAspecto = 0;
            PunteoPresentacion = 0;            
            Calificado = false;
            // DateTime.Now converts implicitly to a DateTimeOffset with the local offset, so this
            // stamp marks when the object was created, not when it was scored.
            FechaHoraCalificacion = DateTime.Now;            
        }
    }
}
