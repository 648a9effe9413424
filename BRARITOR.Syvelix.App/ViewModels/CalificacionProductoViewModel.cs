/*
 * Records one judge's score for one team's product at a scheduled event and then tries to send it
 * to the server. The constructor fills in the product, judge and team ids and picks cheese or meat
 * labels. SaveCommand runs Calificar, which writes the record to the local Realm database, closes
 * the page and then uploads the record. If the upload succeeds, the stored copy is marked as
 * synchronized. Otherwise App's pending-sync flag and icon are set and pushed to the main page so
 * the record can be sent later.
 */
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.Services;
using BRARITOR.Syvelix.App.Views;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.ViewModels
{
    public class CalificacionProductoViewModel : BaseViewModel
    {
        /// <summary>
        /// Each read of this property builds a new DataService, so no state carries over between
        /// calls.
        /// </summary>
        public DataService<CalificacionEstatica> DataStore => new DataService<CalificacionEstatica>();
        public INavigation Navigation;
        public Agenda CurrentAgenda { get; set; }
        public Equipo CurrentEquipo { get; set; }

        public Command SaveCommand { get; set; }
        private CalificacionEstatica _calificacion;
        public CalificacionEstatica Calificacion { get => _calificacion; set { _calificacion = value; OnPropertyChanged("Calificacion"); } }

        public string TextureName { get; set; }
        public string AspectName { get; set; }

        /// <summary>
        /// The agenda's Producto and the static App.User must already be set, because their fields
        /// are read here with no null checks.
        /// </summary>
        public CalificacionProductoViewModel(Agenda agenda,Equipo equipo, INavigation navigation)
        {
            CurrentAgenda = agenda;
            CurrentEquipo = equipo;
            Navigation = navigation;

            Title = "Calificación del equipo";

            Calificacion = new CalificacionEstatica();
            Calificacion.ProductoId = CurrentAgenda.Producto.Id;
            TextureName = "Textura de la carne";
            AspectName = "Apariencia de la carne";

            // The check is a case-insensitive substring match on the product name. "Quesos
            // Maduros" gets the cheese labels, and any other name keeps the meat labels.
            if (CurrentAgenda.Producto.Nombre.ToLower().Contains("quesos"))
            {
                TextureName = "Textura de el queso";
                AspectName = "Apariencia de el queso";
            }
            Calificacion.JuezId = App.User.id;
            Calificacion.EquipoId = CurrentEquipo.Id;

            // The command wraps the async save so the view can bind to it. Calificar itself guards
            // against overlapping runs.
            SaveCommand = new Command(async () => await Calificar());
        }


        /// <summary>
        /// IsBusy works as a reentrancy guard, so a second tap while a save is running does
        /// nothing.
        /// </summary>
        private async Task Calificar()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                var realmDB = Realms.Realm.GetInstance();
                // The new local id is one more than the largest stored id, or 0 when the table is
                // empty. With stored ids 0, 3 and 7 the new record gets 8.
                Calificacion.Id = realmDB.All<CalificacionEstatica>().ToList().Count() > 0 ? realmDB.All<CalificacionEstatica>().ToList().Max(p => p.Id) + 1 : 0;

                realmDB.Write(() =>
                {
                    // With update set to true, a record that already has this Id is overwritten
                    // instead of raising a duplicate-key error.
                    realmDB.Add(Calificacion, update: true);
                });
                // The page closes as soon as the local write finishes, so the user never waits on
                // the network upload that follows.
                await Navigation.PopAsync();
                if (await DataStore.UpdateItemAsync(route: "CalificacionEstatica", Calificacion))
                {
                    // The saved record is read back from Realm by its Id, and the flag is changed
                    // inside a write transaction because Realm objects can only be modified there.
                    var calificacionGuardada = realmDB.All<CalificacionEstatica>().Where(p => p.Id == Calificacion.Id).FirstOrDefault();
                    using (var transaction = realmDB.BeginWrite())
                    {
                        calificacionGuardada.Sincronizado = true;
                        transaction.Commit();
                    }
                    return;
                }
                // Execution only reaches this point when the server returns false, which leaves
                // the local copy unsynchronized and shows the pending icon on the main page.
                App.IconoSincronizacion = "nsync.png";
                App.SincronizacionPendiente = true;

                ((MainPage)Application.Current.MainPage).IconoSync = App.IconoSincronizacion;
            }
            catch (Exception ex)
            {
                
                return;
            }
            finally
            {
                    IsBusy = false; 
            }


        }

    }
}
