/*
 * Shows the judge group's agendas sorted by start time, taken from the local Realm store when it
 * holds any and from the server otherwise. Load prefers local data and downloads only when the
 * store is empty, saving each agenda as it arrives. Refresh always downloads and upserts, and
 * falls back to the stored agendas if anything fails. IsBusy keeps the two from overlapping.
 */
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Realms;
using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.ViewModels
{
    public class AgendasViewModel : BaseViewModel
    {
        /// <summary>
        /// Each access creates a new service instance.
        /// </summary>
        public DataService<Agenda> DataStore => new DataService<Agenda>();
        public ObservableCollection<Agenda> Agendas { get; set; }
        public Command LoadItemsCommand { get; set; }
        public Command RefreshItemsCommand { get; set; }

        public AgendasViewModel()
        {
            Title = "Agendas de calificación";
            Agendas = new ObservableCollection<Agenda>();            

            LoadItemsCommand = new Command(async () =>await ExecuteLoadItemsCommand());
            RefreshItemsCommand = new Command(async () =>await ExecuteRefreshItemsCommand());
        }

        private async Task ExecuteLoadItemsCommand()
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            
            try
            {
                List<Agenda> agenda;
                try
                {
                    var realmDB = Realm.GetInstance();

                    agenda = realmDB.All<Agenda>().ToList();
                    // An empty store is the only case where load reaches the server; after that,
                    // loads come from local data until a refresh.
                    if (agenda.Count == 0)
                    {
                        Agendas.Clear();
                        // The judge group id is sent as the parameter string, and agendas are
                        // ordered by HoraInicio before they are shown and stored.
                        var itemsOrdered = (await DataStore.GetItemsByParametersAsync("Agenda/GrupoJuez", App.User.grupoJuezId.ToString())).OrderBy(p=>p.HoraInicio).ToList();
                        foreach (var item in itemsOrdered)
                        {
                            Agendas.Add(item);
                            realmDB.Write(() =>
                            {
                                // Update true upserts by primary key, so an agenda already stored
                                // is replaced rather than duplicated.
                                realmDB.Add(item, true);
                            });
                        }
                        return;
                    }
                    // Stored agendas are sorted by HoraInicio, the same order the server path
                    // uses.
                    agenda = agenda.OrderBy(p=>p.HoraInicio).ToList();
                    foreach (Agenda item in agenda)
                    {
                        Agendas.Add(item);
                    }
                }
                catch (Exception ex)
                {
                    // On failure the list stays as it was, and may already hold some entries if
                    // the server load stopped partway; the user is told.
                    await Application.Current.MainPage.DisplayAlert("Importante", "No ha sido posible comunicarse con el servidor, por favor verifique su conexión a internet.", "Entendido");
                    return;
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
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
                // The list is cleared before the download, so a failure partway leaves it to the
                // catch block to rebuild from the store.
                Agendas.Clear();
                var agendasServer = (await DataStore.GetItemsByParametersAsync("Agenda/GrupoJuez", App.User.grupoJuezId.ToString())).OrderBy(p=>p.HoraInicio);
                foreach (Agenda item in agendasServer)
                {
                    Agendas.Add(item);
                    realmDB.Write(() =>
                    {
                        realmDB.Add(item, true);
                    });
                }
            }
            catch (Exception)
            {                
                // Any failure, including one in the store, replaces the list with all stored
                // agendas sorted by start time; the user gets no alert.
                Agendas.Clear();
                var realmDB = Realm.GetInstance();
                var agenda = realmDB.All<Agenda>().ToList().OrderBy(p=>p.HoraInicio).ToList();
                foreach (Agenda item in agenda)
                {
                    Agendas.Add(item);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
