/*
 * Lists teams from StandViewModel and routes a tapped team to either viewing its stand grading or
 * grading it. For a graded team, it looks for the current judge's grading in the local Realm store
 * first, asks the server only if none is found, and passes the result to
 * ConsultaCalificacionStandPage. An ungraded team opens CalificacionStandPage, and the list is
 * cleared so that OnAppearing reloads it.
 */
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.Services;
using BRARITOR.Syvelix.App.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StandPage : ContentPage
    {
        StandViewModel viewModel;
        public StandPage()
        {
            InitializeComponent();

            BindingContext = viewModel = new StandViewModel();
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            if (!(args.SelectedItem is Equipo item))
                return;

            if (item.Calificado)
            {
                DataService<CalificacionStand> dataService = new DataService<CalificacionStand>();

                // This guard covers only the lookup branch. It stops a second tap from starting a
                // parallel lookup and navigation.
                if (IsBusy)
                    return;
                IsBusy = true;
                
                try
                {
                    // A match needs both the current judge id and the team id.
                    CalificacionStand calificacion = Realms.Realm.GetInstance().All<CalificacionStand>().ToList().Where(p => p.JuezId == App.User.id && p.EquipoId == item.Id).FirstOrDefault();

                    // Null means no local copy. The server query uses the same two ids.
                    if(calificacion == null)
                        calificacion = await dataService.GetItemByParametersAsync("CalificacionStand","juezId=" + App.User.id + "&equipoId=" + item.Id);

                    ConsultaCalificacionStandViewModel consultaCalificacionStandViewModel = new ConsultaCalificacionStandViewModel(item);
                    consultaCalificacionStandViewModel.Calificacion = calificacion;

                    await Navigation.PushAsync(new ConsultaCalificacionStandPage(consultaCalificacionStandViewModel));
                }
                catch (Exception)
                {
                    await DisplayAlert("Importante", "No ha sido posible comunicarse con el servidor, por favor verifique su conexión a internet.", "Entendido");
                }
                finally
                {
                    IsBusy = false;
                }
            }
            else
            {
                await Navigation.PushAsync(new CalificacionStandPage(new CalificacionStandViewModel(item, Navigation, viewModel)));

                // PushAsync finishes once the page is shown. Emptying the list now makes Count
                // zero, so OnAppearing reloads the teams on return.
                viewModel.Equipos.Clear();
            }

            // Clearing the selection lets the same row raise the event again when tapped.
            EquiposListView.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (viewModel.Equipos.Count == 0)
                viewModel.LoadItemsCommand.Execute(null);
        }
    }
}
