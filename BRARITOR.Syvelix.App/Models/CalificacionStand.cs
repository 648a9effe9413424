/*
 * Realm-persisted single score for a team's stand. The constructor starts it at 0 and
 * unsynchronized, stamped with the current local time.
 */
using Realms;
using System;

namespace BRARITOR.Syvelix.App.Models
{
    [Preserve(AllMembers = true)]
    public class CalificacionStand : RealmObject
    {
        [PrimaryKey]
        [Preserve]
        public int Id { get; set; }

        [Preserve]
        public float Punteo { get; set; }        

        [Preserve]
        public DateTimeOffset? FechaHoraCalificacion { get; set; }

        /// <summary>
        /// Unlike the six-criteria record, team and judge ids are nullable here, so a score can be
        /// stored without either link.
        /// </summary>
        [Preserve]
        public int? EquipoId { get; set; }

        [Preserve]
        public int? JuezId { get; set; }

        [Preserve]
        public bool Sincronizado { get; set; }

        public CalificacionStand()
        {
            Punteo = 0;           
            Sincronizado = false;
            FechaHoraCalificacion = DateTime.Now;
        }
    }
}
