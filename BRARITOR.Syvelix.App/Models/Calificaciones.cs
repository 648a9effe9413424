/*
 * Plain, non-Realm summary of one team's judging results: five per-criterion scores, the number of
 * ratings received, an overall score and a ranking position.
 */
using BRARITOR.Syvelix.App.Models;

namespace BRARITOR.Syvelix.App.Models
{
    class Calificaciones
    {
        public Calificaciones()
        {
        }
        public int EquipoId { get; set; }
        public string NombreEquipo { get; set; }
        public decimal PunteoSabor { get; set; }
        public decimal PunteoTextura { get; set; }
        public decimal PunteoOriginalidad { get; set; }
        public decimal PunteoAspecto { get; set; }
        public decimal PunteoPresentacion { get; set; }
        public int CantidadCalificaciones { get; set; }
        public decimal PunteoGeneral { get; set; }
        public int Posicion { get; set; }

    }
}
