/*
 * Holds the team and stand score shown when viewing a stand rating. It only sets the team and
 * title, and leaves Calificacion null until assigned.
 */
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.Services;
using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.ViewModels
{
    public class ConsultaCalificacionStandViewModel : BaseViewModel
    {
        /// <summary>
        /// Each read creates a new DataService.
        /// </summary>
        public DataService<CalificacionStand> DataStore => new DataService<CalificacionStand>();
        public Equipo Equipo { get; set; }

        CalificacionStand _calificacion;
        public CalificacionStand Calificacion { get => _calificacion; set { _calificacion = value; OnPropertyChanged("Calificacion"); } }
        /// <summary>
        /// This property is not set here and stays 0 unless assigned elsewhere.
        /// </summary>
        public int lblPunteoSize { get; set; }

        public ConsultaCalificacionStandViewModel(Equipo equipo)
        {

            Equipo = equipo;

            Title = "Calificación del equipo";
        }

    }
}
