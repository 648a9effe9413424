/*
 * Prepares read-only display data for a team's product score: the agenda, the team, a score object
 * tied to the agenda's product, and labels that switch to cheese wording for products whose name
 * contains "quesos". No data is loaded or saved here.
 */
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.Services;
using System;
using System.Linq;
using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.ViewModels
{
    public class ConsultaCalificacionProductoViewModel : BaseViewModel
    {
        /// <summary>
        /// A new DataService instance is created on every access.
        /// </summary>
        public DataService<CalificacionEstatica> DataStore => new DataService<CalificacionEstatica>();
        public Agenda CurrentAgenda{ get; set; }
        public Equipo CurrentEquipo { get; set; }
        CalificacionEstatica _calificacion;
        public CalificacionEstatica Calificacion { get => _calificacion; set { _calificacion = value; OnPropertyChanged("Calificacion"); } }

        public string TextureName { get; set; }
        public string AspectName { get; set; }

        /// <summary>
        /// Nothing here sets these two properties, so they hold their defaults until outside code
        /// assigns them.
        /// </summary>
        public int lblPunteoSize { get; set; }

        public string PunteoTotal { get; set; }
        

        public ConsultaCalificacionProductoViewModel(Agenda agenda, Equipo equipo)
        {
            CurrentAgenda = agenda;
            CurrentEquipo = equipo;


            Title = "Calificación del equipo";

            // The score starts empty apart from its product id. Its other fields are filled by
            // whoever assigns Calificacion later.
            Calificacion = new CalificacionEstatica();
            Calificacion.ProductoId = CurrentAgenda.Producto.Id;
            TextureName = "Textura de la Carne";
            AspectName = "Apariencia de la Carne";

            // The check lowercases the name and looks for a substring, so "Quesos" and "QUESOS"
            // both switch the labels.
            if (CurrentAgenda.Producto.Nombre.ToLower().Contains("quesos"))
            {
                TextureName = "Textura de el Queso";
                AspectName = "Apariencia de el Queso";
            }
        }
    }
}
