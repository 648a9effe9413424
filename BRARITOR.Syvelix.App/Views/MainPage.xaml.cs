/*
 * Acts as the app's master-detail shell. It chooses the first detail page from the logged-in user,
 * builds menu pages when first needed and keeps them, and uploads unsynced scores stored in Realm.
 * The constructor registers the existing Detail in MenuPages under the chosen menu id, so
 * NavigateFromMenu reuses it instead of creating a duplicate. The toolbar handler shows SincPage
 * modally, sends each unsynced record through DataService, marks successes in Realm, then updates
 * App.SincronizacionPendiente and the icon. IconoSync copies App.IconoSincronizacion and notifies
 * the page's bindings, since the page is its own BindingContext.
 */
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.Services;
using BRARITOR.Syvelix.App.ViewModels;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        /// <summary>
        /// Assign through IconoSync: writing this field directly raises no change notification, so
        /// the toolbar icon would not refresh.
        /// </summary>
        public string _IconoSync;
        public string IconoSync
        {
            get { return _IconoSync; }
            set { _IconoSync = value; OnPropertyChanged("IconoSync"); }
        }
        /// <summary>
        /// Keyed by the int value of MenuItemType. Each NavigationPage is created once and reused,
        /// so its navigation stack survives switching between menu entries.
        /// </summary>
        Dictionary<int, NavigationPage> MenuPages = new Dictionary<int, NavigationPage>();
        public MainPage()
        {
            InitializeComponent();
            
            IconoSync = App.IconoSincronizacion;
            MasterBehavior = MasterBehavior.SplitOnPortrait;
            // A logged-in user with calificaStand starts on StandPage (Stand), otherwise on agendas
            // (Agenda). With no user or an id of 0 or less, the three score pages are registered as
            // Result, ResultPro and ResultRon and the first one is shown.
            if (App.User != null && App.User.id > 0)
            {
                if (App.User.calificaStand)
                {
                    // ToList snapshots the stack before any page titled "Agendas de calificación"
                    // is removed, so removing pages does not alter the collection being
                    // enumerated.
                    Detail.Navigation.PushAsync(new StandPage());
                    foreach (Page item in (from p in Detail.Navigation.NavigationStack.ToList() where p.Title == "Agendas de calificación" select p))
                    {
                        Detail.Navigation.RemovePage(item);
                    }
                    // Registering the current Detail under Stand lets a later NavigateFromMenu for
                    // Stand find it rather than build a second StandPage.
                    MenuPages.Add((int)MenuItemType.Stand, (NavigationPage)Detail);
                }
                else
                {
                    MenuPages.Add((int)MenuItemType.Agenda, (NavigationPage)Detail);
                }
            }
            else
            {
                Detail.Navigation.PushAsync(new CalificacionesPage());
                foreach (Page item in (from p in Detail.Navigation.NavigationStack.ToList() where p.Title == "Agendas de calificación" select p))
                {
                    Detail.Navigation.RemovePage(item);
                }
                MenuPages.Add((int)MenuItemType.Result, (NavigationPage)Detail);
                // ResultPro and ResultRon are built here at startup because the menu switch has no
                // case that creates them.
                MenuPages.Add((int)MenuItemType.ResultPro, new NavigationPage(new CalificacionesProfessionalPage()));
                MenuPages.Add((int)MenuItemType.ResultRon, new NavigationPage(new CalificacionesRonPage()));
            }
            BindingContext = this;
        }
        public async Task NavigateFromMenu(int id)
        {
            // Re-read on every menu navigation because a sync may have changed the global icon
            // name since the last call.
            IconoSync = App.IconoSincronizacion;
            // Result, ResultPro and ResultRon are only created in the constructor. If they were
            // never registered, MenuPages[id] below throws KeyNotFoundException.
            if (!MenuPages.ContainsKey(id))
            {
                switch (id)
                {
                    case (int)MenuItemType.Agenda:
                        MenuPages.Add(id, new NavigationPage(new AgendasPage()));
                        break;
                    case (int)MenuItemType.About:
                        MenuPages.Add(id, new NavigationPage(new AboutPage()));
                        break;
                    // InstructionsPage is matched by the literal id 6 rather than by a
                    // MenuItemType member.
                    case 6:
                        MenuPages.Add(id, new NavigationPage(new InstructionsPage()));
                        break;
                    case (int)MenuItemType.Stand:
                        MenuPages.Add(id, new NavigationPage(new StandPage()));
                        break;
                    case (int)MenuItemType.Event:
                        MenuPages.Add(id, new NavigationPage(new EventPage()));
                        break;
                    // Logout clears the user, empties the whole local Realm (including scores not
                    // yet synced), and replaces the root page, so it returns before the Detail
                    // swap.
                    case (int)MenuItemType.Logout:
                        App.User = null;
                        await Realm.GetInstance().WriteAsync(realmd =>
                        {
                            realmd.RemoveAll();
                        });
                        Application.Current.MainPage = new NavigationPage(new VideoPage());
                        return;
                }
            }
            var newPage = MenuPages[id];

            // Picking the page already shown skips this block, so IsPresented stays unchanged and
            // the menu stays open.
            if (newPage != null && Detail != newPage)
            {
                Detail = newPage;

                // On Android, closing the master is delayed by 100 ms after Detail is swapped.
                if (Device.RuntimePlatform == Device.Android)
                    await Task.Delay(100);

                IsPresented = false;
            }
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Uploading runs only while the pending flag is set. Otherwise the user just gets the
            // alert below.
            if (App.SincronizacionPendiente)
            {
                IsBusy = true;
                SincViewModel viewModel = new SincViewModel();

                try
                {
                    using Realm realmDB = Realm.GetInstance();

                    // The modal page is given viewModel, so the SincMessage values set below
                    // appear on it.
                    await Navigation.PushModalAsync(new SincPage(viewModel));
                    //Actualizar toda la informacion de las calificaciones
                    if (!App.User.calificaStand)
                    {

                        // The query is materialised before the loop, so setting Sincronizado
                        // inside later writes cannot change which items are iterated.
                        List<CalificacionEstatica> CalificacionesEstaticas = realmDB.All<CalificacionEstatica>().Where(p => p.Sincronizado == false).ToList();

                        var DataStore = new DataService<CalificacionEstatica>();
                        foreach (var item in CalificacionesEstaticas)
                        {
                            // Items are uploaded one at a time, and each is marked synced in its
                            // own write transaction only after the service reports success. The
                            // first failure shows the message for 1.5 s and stops the loop,
                            // leaving that item and the rest unsynced for the next attempt.
                            if (await DataStore.UpdateItemAsync("CalificacionEstatica", item))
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

                        // The flag is false when the table is empty, and otherwise true if any
                        // record is still unsynced. Example: 3 records and an upload that failed
                        // on the second one leaves 2 unsynced, so the flag is true.
                        App.SincronizacionPendiente = realmDB.All<CalificacionEstatica>().ToList().Count > 0 ? realmDB.All<CalificacionEstatica>().Where(p => p.Sincronizado == false).ToList().Count > 0 : false;
                    }
                    else
                    {
                        List<CalificacionStand> CalificacionesStand = realmDB.All<CalificacionStand>().Where(p => p.Sincronizado == false).ToList();

                        var DataStore = new DataService<CalificacionStand>();
                        foreach (var item in CalificacionesStand)
                        {
                            // Same upload, mark and stop-on-first-failure steps as the static
                            // scores, applied to stand scores.
                            if (await DataStore.UpdateItemAsync("CalificacionStand", item))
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

                        App.SincronizacionPendiente = realmDB.All<CalificacionStand>().ToList().Count > 0 ? realmDB.All<CalificacionStand>().Where(p => p.Sincronizado == false).ToList().Count > 0 : false;
                    }

                    // nsync.png marks that work is still pending and sync.png that everything was
                    // sent. The page property is then updated so the binding refreshes.
                    App.IconoSincronizacion = App.SincronizacionPendiente ? "nsync.png" : "sync.png";
                    IconoSync = App.IconoSincronizacion;
                }
                catch (Exception)
                {

                    viewModel.SincMessage = "Error al sincronizar, verifique su conexión a internet.";
                    await Task.Delay(1500);
                }
                finally
                {
                    // Runs on success, after a failed upload and after an exception, so the modal
                    // is always popped. The 500 ms pause leaves the last message visible before it
                    // closes.
                    IsBusy = false;
                    await Task.Delay(500);
                    await Navigation.PopModalAsync();
                }
            }
            else
            {
                await DisplayAlert("Mensaje", "Todo se encuentra sincronizado", "Aceptar");
            }
        }
    }
}
