/*
 * Builds the team list a judge picks from for one agenda, combining server data with a local Realm
 * store. Loading first looks for stored teams of the agenda's position group. If there are none it
 * runs a full sync; otherwise it rebuilds the list from local data. A full sync uploads pending
 * scores behind a modal sync page, fetches the teams, replaces synced local scores with fresh
 * server copies and saves everything, and falls back to stored teams if anything throws. IsBusy
 * keeps load and refresh from overlapping, and CurrentAgenda must hold a group and a product
 * before either runs.
 */
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.Services;
using BRARITOR.Syvelix.App.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Realms;
using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.ViewModels
{
    public class AgendaDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Each access creates a new service instance, so nothing is kept between calls.
        /// </summary>
        public DataService<Equipo> DataStore => new DataService<Equipo>();
        /// <summary>
        /// Null by default; the load and sync methods read its GrupoPosicion and Producto, so it
        /// must be set before either command runs.
        /// </summary>
        public Agenda CurrentAgenda { get; set; }
        /// <summary>
        /// The bound list is cleared and refilled in place rather than replaced, so the view keeps
        /// the same collection instance.
        /// </summary>
        public ObservableCollection<Equipo> Equipos { get; set; }
        public Command LoadItemsCommand { get; set; }
        public Command RefreshItemsCommand { get; set; }

        public AgendaDetailViewModel(Agenda item = null)
        {
            this.Title = "Selección de equipo";
            this.CurrentAgenda = item;
            this.Equipos = new ObservableCollection<Equipo>();

            // Each command runs its async method without awaiting it, so IsBusy is the only guard
            // against two runs overlapping.
            LoadItemsCommand = new Command(async () =>await ExecuteLoadItemsCommand());
            RefreshItemsCommand = new Command(async () =>await ExecuteRefreshItemsCommand());
        }

        private async Task ExecuteLoadItemsCommand()
        {
            // A call made while another load or refresh is running returns at once and does
            // nothing.
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                var realmDB = Realm.GetInstance();
                // Reads every stored team, then filters in memory to those whose position belongs
                // to this agenda's group.
                var localE = realmDB.All<Equipo>().ToList().Where(p=>p.PosicionNav.GrupoPosicionId == CurrentAgenda.GrupoPosicion.Id).ToList();
                // No stored teams means this group was never downloaded, so a full server sync
                // fills both the store and the list.
                if (localE == null || localE.Count == 0)
                {
                    await SincronizarEquipos(realmDB);
                    return;
                }
                await obtenerDatosLocales(realmDB, localE);
            }
            catch (Exception ex)
            {
                // Any failure, local or remote, ends in the same connection alert; the list keeps
                // whatever was added before the error.
                await Application.Current.MainPage.DisplayAlert("Importante", "No ha sido posible comunicarse con el servidor, por favor verifique su conexión a internet.", "Entendido");
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Refresh skips the local check and always syncs; SincronizarEquipos has its own local
        /// fallback, and errors that still reach this method are ignored.
        /// </summary>
        private async Task ExecuteRefreshItemsCommand()
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                var realmDB = Realm.GetInstance();
                await SincronizarEquipos(realmDB);
            }
            catch (Exception)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Runs a full sync for the current agenda: pending uploads first, then teams and scores
        /// from the server. On any exception it falls back to the stored teams.
        /// </summary>
        public async Task SincronizarEquipos(Realm realmDB)
        {
            try
            {
                // Any pending local scores are pushed first, so they reach the server before this
                // judge's scores are read back.
                await SincItems();

                // The query is limited to this agenda's group, the signed-in judge and the
                // agenda's product.
                var equiposServer = await DataStore.GetItemsByParametersAsync("Equipo/GrupoPosicion", $"grupoPosicionId={this.CurrentAgenda.GrupoPosicion.Id}&juezId={App.User.id}&productoId={CurrentAgenda.Producto.Id}");
                // The second OrderBy sets the primary key, and LINQ sorting is stable. Teams
                // therefore come out with the not-yet-scored ones first (false sorts before true),
                // each group ordered by position identifier. For example, A2 scored with A1 and A3
                // unscored gives A1, A3, A2.
                var equipos = equiposServer.OrderBy(q => q.PosicionNav.Identificador).OrderBy(p => p.Calificado).ToList();
                Equipos.Clear();
                foreach (Equipo item in equipos)
                {                    
                    Equipos.Add(item);
                }
                // Synced local scores for this judge and product are dropped here and then rebuilt
                // from the server in SincronizarCalificaciones; unsent ones are kept for the next sync.
                var calificados = realmDB.All<CalificacionEstatica>().ToList().Where(p=>p.JuezId == App.User.id && p.ProductoId == CurrentAgenda.Producto.Id && p.Sincronizado);
                realmDB.Write(() =>
                {
                    foreach (var item in calificados)
                    {
                        realmDB.Remove(item);
                    }
                });                
                // save is true because these team objects come from the server and must be
                // upserted into the store.
                await SincronizarCalificaciones(realmDB, equipos, true);
            }
            catch (Exception ex)
            {
                // On failure the list is rebuilt only from this group's stored teams, with no
                // second server attempt.
                Equipos.Clear();
                var localEquipos = realmDB.All<Equipo>().ToList().Where(p=>p.PosicionNav.GrupoPosicionId == CurrentAgenda.GrupoPosicion.Id).ToList();
                await obtenerDatosLocales(realmDB, localEquipos);
            }
        }

        /// <summary>
        /// Stamps each team with the agenda's product id, then pulls this judge's score for that
        /// team from the server, one request per team. With save true the teams are server objects
        /// and are upserted. With save false they are already stored, so the field is changed
        /// inside an explicit write transaction.
        /// </summary>
        private async Task SincronizarCalificaciones(Realm realmDB, IEnumerable<Equipo> items, bool save = false)
        {
            foreach (var item in items)
            {
                if (save)
                {
                    // ProductoSinc holds a comma-separated list of product ids whose scores were
                    // pulled for this team, e.g. "3" then "3,7". Each id is matched whole, so id 1
                    // is not seen as present in "12".
                    item.ProductoSinc = (item.ProductoSinc == null || item.ProductoSinc.Length == 0) ? CurrentAgenda.Producto.Id.ToString() : item.ProductoSinc.Split(',').Contains(CurrentAgenda.Producto.Id.ToString()) ? item.ProductoSinc : $"{item.ProductoSinc},{CurrentAgenda.Producto.Id}";
                    realmDB.Write(() =>
                    {
                        realmDB.Add(item, true);
                    });
                }
                else
                {
                    using (var transaction = realmDB.BeginWrite())
                    {
                        // This is the same list update as in the save branch. It has to run inside
                        // the transaction because the object is already managed by the store.
                        item.ProductoSinc = (item.ProductoSinc == null || item.ProductoSinc.Length == 0) ? CurrentAgenda.Producto.Id.ToString() : item.ProductoSinc.Split(',').Contains(CurrentAgenda.Producto.Id.ToString()) ? item.ProductoSinc : $"{item.ProductoSinc},{CurrentAgenda.Producto.Id}";
                        transaction.Commit();
                    }
                }

                var service = new DataService<CalificacionEstatica>();
                var calificacion = await service.GetItemByParametersAsync("CalificacionEstatica", $"juezId={App.User.id}&productoId={CurrentAgenda.Producto.Id}&equipoId={item.Id}");
                // A score is stored only when the server marks the team as scored; a null or
                // unscored result leaves nothing in the store.
                if (calificacion != null && calificacion.Calificado)
                {
                    if (calificacion.Id == 0)
                    {
                        // A server record with id 0 gets the next local id, e.g. local max 41
                        // gives 42; an empty table gives 1.
                        calificacion.Id = realmDB.All<CalificacionEstatica>().ToList().Select(p => p.Id).DefaultIfEmpty().Max() + 1;
                    }
                    // It is marked as synced so the upload step never sends it back and the next
                    // full sync can drop and replace it.
                    calificacion.Sincronizado = true;
                    realmDB.Write(() =>
                    {
                        // Update true replaces any stored score with the same primary key.
                        realmDB.Add(calificacion, true);
                    });
                }
            }
        }

        /// <summary>
        /// Fills the list from stored teams. If none of them lists the current product in
        /// ProductoSinc, that product's scores are first pulled from the server without saving the
        /// teams again.
        /// </summary>
        private async Task obtenerDatosLocales(Realm realmDB, List<Equipo> equipoDB)
        {
            var sincLoc = equipoDB.Where(p => p.ProductoSinc.Split(',').Contains(CurrentAgenda.Producto.Id.ToString())).ToList();
            if (sincLoc == null || sincLoc.Count == 0)
            {
                await SincronizarCalificaciones(realmDB, equipoDB);
            }
            foreach (var item in equipoDB)
            {
                // A team counts as scored when a stored score matches the signed-in judge, the
                // agenda's product and the team id, whether or not that score is synced.
                if (realmDB.All<CalificacionEstatica>().ToList().Where(p => p.JuezId == App.User.id && p.ProductoId == CurrentAgenda.Producto.Id && p.EquipoId == item.Id).FirstOrDefault() != null)
                {
                    item.Calificado = true;
                }
            }
            // Uses the same ordering as after a server sync: not-yet-scored teams first, each
            // group by position identifier.
            equipoDB = equipoDB.OrderBy(q=>q.PosicionNav.Identificador).OrderBy(p=>p.Calificado).ToList();
            foreach (var item in equipoDB)
            {
                Equipos.Add(item);
            }
        }

        /// <summary>
        /// Does nothing unless App.SincronizacionPendiente is set. When it is, a modal sync page
        /// shows while every unsent score is uploaded, either static or stand scores depending on
        /// the user's calificaStand flag.
        /// </summary>
        private async Task SincItems()
        {
            if (App.SincronizacionPendiente)
            {
                this.IsBusy = true;
                var viewModel = new SincViewModel();
                try
                {
                    var realmDB = Realm.GetInstance();
                    await Application.Current.MainPage.Navigation.PushModalAsync(new SincPage(viewModel));

                    if (!App.User.calificaStand)
                    {
                        //actualiza lado servidor, pendientes por sincronizar
                        var calificacionesDB = realmDB.All<CalificacionEstatica>().Where(p => !p.Sincronizado).ToList();
                        var service = new DataService<CalificacionEstatica>();
                        foreach (var item in calificacionesDB)
                        {
                            // Each score is sent on its own and marked synced as soon as the
                            // server accepts it, so a later failure does not resend the earlier
                            // ones.
                            var updateServer = await service.UpdateItemAsync("CalificacionEstatica", item);
                            if (updateServer)
                            {
                                using (var transaction = realmDB.BeginWrite())
                                {
                                    item.Sincronizado = true;
                                    transaction.Commit();
                                }
                            }
                            else
                            {
                                viewModel.SincMessage = "Error al sincronizar, verifique su conexión a internet.";
                                await Task.Delay(1500);
                                // The first rejected upload stops the loop; the remaining scores
                                // stay unsent, so the recomputed pending flag stays true.
                                break;
                            }
                        }
                        // The flag is recomputed from the scores still unsent; an empty table
                        // gives 0 and therefore false.
                        App.SincronizacionPendiente = (realmDB.All<CalificacionEstatica>().ToList().Count > 0 ? realmDB.All<CalificacionEstatica>().Where(p => !p.Sincronizado).ToList().Count : 0) > 0;
                    }
                    else
                    {
                        var calificacionesDB = realmDB.All<CalificacionStand>().Where(p => !p.Sincronizado).ToList();
                        var service = new DataService<CalificacionStand>();
                        foreach (var item in calificacionesDB)
                        {
                            var updateServer = await service.UpdateItemAsync("CalificacionStand", item);
                            if (updateServer)
                            {
                                using (var transaction = realmDB.BeginWrite())
                                {
                                    item.Sincronizado = true;
                                    transaction.Commit();
                                }
                            }
                            else
                            {
                                viewModel.SincMessage = "Error al sincronizar, verifique su conexión a internet.";
                                await Task.Delay(1500);
                                break;
                            }
                        }
                        App.SincronizacionPendiente = (realmDB.All<CalificacionStand>().ToList().Count > 0 ? realmDB.All<CalificacionStand>().Where(p => !p.Sincronizado).ToList().Count : 0) > 0;
                    }

                    // The main page's sync icon follows the recomputed flag.
                    App.IconoSincronizacion = App.SincronizacionPendiente ? "nsync.png" : "sync.png";
                    var mainPage = (MainPage)Application.Current.MainPage;
                    mainPage.IconoSync = App.IconoSincronizacion;
                }
                catch (Exception ex)
                {
                    viewModel.SincMessage = "Error al sincronizar, verifique su conexión a internet.";
                    await Task.Delay(1500);
                }
                finally
                {
                    this.IsBusy = false;
                    await Task.Delay(500);
                    // The modal page is closed after a half-second pause, even when an error
                    // occurred.
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
            }
        }
    }
}
