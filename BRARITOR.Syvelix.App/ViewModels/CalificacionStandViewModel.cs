/*
 * Captures one judge's score for a team's stand, saves it locally and then tries to upload it. The
 * constructor sets the judge and team ids on a new CalificacionStand. SaveCommand's Calificar
 * writes it to Realm, pops the page and posts the record to the server. It marks the local copy as
 * synchronized when the post succeeds and otherwise raises the app-wide pending-sync flag and
 * icon.
 */
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.Services;
using BRARITOR.Syvelix.App.Views;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.ViewModels
{
    public class CalificacionStandViewModel : BaseViewModel
    {
        /// <summary>
        /// A new DataService is created on every read of this property.
        /// </summary>
        public DataService<CalificacionStand> DataStore => new DataService<CalificacionStand>();
        public INavigation Navigation;

        public Equipo Equipo { get; set; }
        /// <summary>
        /// The StandViewModel that opened this page is kept, but the methods here don't read it.
        /// </summary>
        public StandViewModel StandViewModel { get; }

        public Command SaveCommand { get; set; }
        private CalificacionStand _calificacion;
        public CalificacionStand Calificacion { get => _calificacion; set { _calificacion = value; OnPropertyChanged("Calificacion"); } }

        public CalificacionStandViewModel(Equipo equipo, INavigation navigation, StandViewModel standViewModel)
        {

            Equipo = equipo;
            Navigation = navigation;
            StandViewModel = standViewModel;

            Title = "Calificación";

            Calificacion = new CalificacionStand();
            Calificacion.JuezId = App.User.id;
            Calificacion.EquipoId = Equipo.Id;


            SaveCommand = new Command(async () => await Calificar());
        }


        /// <summary>
        /// The IsBusy check stops a second save from starting while one is still running.
        /// </summary>
        private async Task Calificar()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                var realmDB = Realms.Realm.GetInstance();
                // The next id is the current maximum plus one, or 0 for an empty table. Stored ids
                // 2 and 5 give 6.
                Calificacion.Id = realmDB.All<CalificacionStand>().ToList().Count() > 0 ? realmDB.All<CalificacionStand>().ToList().Max(p => p.Id) + 1 : 0;

                realmDB.Write(() =>
                {
                    // Setting update to true replaces any stored stand score with the same Id.
                    realmDB.Add(Calificacion, update: true);
                });

                // Navigation back happens before the upload, so the local save is all the user
                // waits for.
                await Navigation.PopAsync();

                if (await DataStore.UpdateItemAsync(route: "CalificacionStand", Calificacion))
                {
                    // The record is looked up again by Id and changed inside a Realm write
                    // transaction to record that the server accepted it.
                    var calificacionGuardada = realmDB.All<CalificacionStand>().Where(p => p.Id == Calificacion.Id).FirstOrDefault();
                    using (var transaction = realmDB.BeginWrite())
                    {
                        calificacionGuardada.Sincronizado = true;
                        transaction.Commit();
                    }
                    return;
                }
                // The upload returned false, so the main page shows the unsynchronized icon and
                // the app is flagged as having pending work.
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
