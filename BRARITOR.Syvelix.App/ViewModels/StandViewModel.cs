/*
 * Builds the list of teams, Equipos, that the current judge can rate, from the server or from the
 * local Realm cache. Load uses the cache when it holds any teams and syncs otherwise; Refresh
 * always syncs. A sync first pushes pending local ratings (SincItems), then fetches the judge's
 * teams, caches them and fetches each team's existing stand rating from the server. If anything in
 * the sync fails, the list is rebuilt from Realm. Both paths sort unrated teams first, in
 * Identificador order.
 */
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.Services;
using BRARITOR.Syvelix.App.Views;
using Microsoft.AppCenter.Analytics;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.ViewModels
{
    public class StandViewModel : BaseViewModel
    {
        /// <summary>
        /// A new DataService, and a new HttpClient, on every access.
        /// </summary>
        public DataService<Equipo> DataStore => new DataService<Equipo>();
        public Command LoadItemsCommand { get; set; }
        public Command RefreshItemsCommand { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<Equipo> Equipos { get; set; }

        public StandViewModel()
        {
            Title = "Seleccione un equipo";
            Equipos = new System.Collections.ObjectModel.ObservableCollection<Equipo>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
            RefreshItemsCommand = new Command(async () => await ExecuteRefreshItemsCommand());
        }


        async Task ExecuteLoadItemsCommand()
        {
            
            // Shared IsBusy guard: a load or refresh already in progress makes this call return
            // without doing anything.
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                var realmDB = Realms.Realm.GetInstance();
                var equipoDB = realmDB.All<Equipo>().ToList();
                // An empty local table is taken to mean a first run, so the teams come from the
                // server; otherwise the cached teams are used without any network call.
                if (equipoDB == null || equipoDB.Count == 0)
                {
                    //BAse de datos vacia
                    await SincronizarEquipos(realmDB);
                }
                else
                {
                    //Ya tenemos datos en la base local
                    await obtenerDatosLocales(realmDB, equipoDB);
                }
            }
            catch (Exception e )
            {
                await Application.Current.MainPage.DisplayAlert("Importante", "No ha sido posible comunicarse con el servidor, por favor verifique su conexión a internet.", "Entendido");
                return;
            }
            finally
            {
                IsBusy = false;
            }
           
        }

        /// <summary>
        /// Always goes to the server; exceptions that escape the sync are swallowed without an
        /// alert, unlike the load path.
        /// </summary>
        async Task ExecuteRefreshItemsCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                var realmDB = Realms.Realm.GetInstance();
                await SincronizarEquipos(realmDB);
            }
            catch (Exception s)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Order matters: pending local ratings are uploaded first, so the server's Calificado
        /// flags and ratings fetched afterwards already include them.
        /// </summary>
        public async Task SincronizarEquipos(Realm realmDB)
        {
            try
            {
                await SincItems();

                // The judge id is sent as the path segment "juezId={id}", and a 404 arrives as an
                // empty list.
                var items = await DataStore.GetItemsByParametersAsync("Equipo/Stand",string.Format("juezId={0}",App.User.id));

                // The second OrderBy re-sorts the whole list by Calificado, and LINQ's sort is
                // stable, so Identificador order survives inside each group: teams (1, rated), (2,
                // unrated), (3, unrated) become 2, 3, 1.
                items = items.OrderBy(q => q.PosicionNav.Identificador).OrderBy(p=>p.Calificado).ToList();
                this.Equipos.Clear();
                foreach (var item in items)
                {
                    this.Equipos.Add(item);
                }

                //Guardamos los equipos en Realm
                await SincronizarCalificaciones(realmDB, items,save:true);
            }
            catch (Exception e)
            {
                // Any failure, including one partway through caching, discards whatever was added
                // and reloads the list from Realm.
                this.Equipos.Clear();
                var equipoDB = realmDB.All<Equipo>().ToList();
                await obtenerDatosLocales(realmDB, equipoDB);
            }
        }

        /// <summary>
        /// For each team it optionally upserts the team into Realm, then asks the server for this
        /// judge's rating of that team. A 404 gives null and the team is skipped; a found rating is
        /// stored locally and marked as already synced so SincItems will not upload it again.
        /// </summary>
        private async Task SincronizarCalificaciones(Realm realmDB, IEnumerable<Equipo> items,bool save = false)
        {
            foreach (Equipo item in items)
            {
                if (save)
                {
                    realmDB.Write(() =>
                    {
                        realmDB.Add(item, update: true);
                    });
                }

                var dataCalificacion = new DataService<CalificacionStand>();
                var calificacion = await dataCalificacion.GetItemByParametersAsync("CalificacionStand", string.Format("juezId={0}&equipoId={1}", App.User.id, item.Id));

                if (calificacion != null)
                {
                    calificacion.Sincronizado = true;
                    // A rating without an id gets the highest local id plus one; DefaultIfEmpty
                    // makes an empty table give 0 + 1 = 1, and local ids 3 and 7 give 8.
                    if (calificacion.Id == 0)
                    {
                        calificacion.Id = realmDB.All<CalificacionStand>().ToList().Select(p => p.Id).DefaultIfEmpty().Max() + 1;
                    }

                    realmDB.Write(() =>
                    {
                        realmDB.Add(calificacion, update: true);
                    });
                }
            }
        }

        /// <summary>
        /// Marks each cached team as rated when a local CalificacionStand for this judge and team
        /// exists, sorts the teams the same way as the server path, and appends them to Equipos
        /// without clearing the list first.
        /// </summary>
        private async Task obtenerDatosLocales(Realm realmDB, List<Equipo> equipoDB)
        {
            if (equipoDB == null || equipoDB.Count == 0)
            {
                await SincronizarCalificaciones(realmDB, equipoDB);
            }

            //Comparamos con calificaciones
            foreach (var item in equipoDB)
            {
                // The rated flag comes from local ratings, so a rating saved offline shows the
                // team as rated before it has been synced.
                if (realmDB.All<CalificacionStand>().ToList().Where(p => p.JuezId == App.User.id && p.EquipoId == item.Id).FirstOrDefault() != null)
                {
                    item.Calificado = true;
                }
            }

            equipoDB = equipoDB.OrderBy(q => q.PosicionNav.Identificador).OrderBy(p => p.Calificado).ToList();

            foreach (var item in equipoDB)
            {
                this.Equipos.Add(item);
            }
        }
        /// <summary>
        /// Runs only while App.SincronizacionPendiente is set. It shows SincPage as a modal and
        /// uploads unsynced local ratings one at a time, stopping at the first failure. It then
        /// recomputes the pending flag, updates the sync icon on MainPage, and in the finally block
        /// always closes the modal.
        /// </summary>
        private async Task SincItems()
        {
            if (App.SincronizacionPendiente)
            {
                IsBusy = true;

                var viewModel = new SincViewModel();
                try
                {
                    var realmDB = Realms.Realm.GetInstance();
                    await Application.Current.MainPage.Navigation.PushModalAsync(new SincPage(viewModel));

                    // The user's calificaStand flag chooses which rating table is uploaded:
                    // CalificacionEstatica when it is false, CalificacionStand when it is true.
                    if (!App.User.calificaStand)
                    {
                        var regsSync = realmDB.All<CalificacionEstatica>().Where(p => p.Sincronizado == false).ToList();
                        var DataStore = new DataService<CalificacionEstatica>();
                        foreach (var item in regsSync)
                        {
                            var success = await DataStore.UpdateItemAsync("CalificacionEstatica", item);
                            if (success)
                            {
                                // Each record is marked as synced in its own write transaction
                                // right after its PATCH succeeds, so a later failure does not undo
                                // earlier uploads.
                                using (var trans = realmDB.BeginWrite())
                                {
                                    item.Sincronizado = true;
                                    trans.Commit();
                                }
                            }
                            else
                            {
                                // The first failed upload stops the loop. The later records stay
                                // unsynced, and the pause keeps the error message on screen long
                                // enough to read.
                                viewModel.SincMessage = "Error al sincronizar, verifique su conexión a internet.";
                                await Task.Delay(1500);
                                break;
                            }
                        }

                        // Pending is true exactly when some record in the table is still unsynced;
                        // the count check only makes an empty table give 0.
                        App.SincronizacionPendiente = (realmDB.All<CalificacionEstatica>().ToList().Count > 0 ? realmDB.All<CalificacionEstatica>().Where(p => p.Sincronizado == false).ToList().Count : 0) > 0;
                    }
                    else
                    {
                        var regsSync = realmDB.All<CalificacionStand>().Where(p => p.Sincronizado == false).ToList();
                        var DataStore = new DataService<CalificacionStand>();
                        foreach (var item in regsSync)
                        {
                            var success = await DataStore.UpdateItemAsync("CalificacionStand", item);
                            if (success)
                            {
                                using (var trans = realmDB.BeginWrite())
                                {
                                    item.Sincronizado = true;
                                    trans.Commit();
                                }
                            }
                            else
                            {
                                viewModel.SincMessage = "Error al sincronizar, verifique su conexión a internet.";
                                await Task.Delay(1500);
                                break;
                            }
                        }

                        App.SincronizacionPendiente = (realmDB.All<CalificacionStand>().ToList().Count > 0 ? realmDB.All<CalificacionStand>().Where(p => p.Sincronizado == false).ToList().Count : 0) > 0;
                    }

                    // The icon name is kept on App as well as pushed to MainPage, so other pages
                    // can read the current sync state.
                    App.IconoSincronizacion = App.SincronizacionPendiente ? "nsync.png" : "sync.png";

                    // This cast throws if the main page is not a MainPage; the catch below then
                    // shows the sync error message.
                    var mainPage = (MainPage)Application.Current.MainPage;
                    mainPage.IconoSync = App.IconoSincronizacion;


                }
                catch (Exception)
                {
                    viewModel.SincMessage = "Error al sincronizar, verifique su conexión a internet.";
                    await Task.Delay(1500);
                }
                finally
                {
                    // The short delay before closing the modal keeps SincPage visible briefly even
                    // when the sync finishes at once.
                    IsBusy = false;
                    await Task.Delay(500);
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
            }
        }
    }
}
