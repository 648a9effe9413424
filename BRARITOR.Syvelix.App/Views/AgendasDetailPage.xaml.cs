/*
 * Lists an agenda's teams and responds when one is tapped: a rated team opens a read-only view of
 * its rating, and an unrated team opens the rating form. The rating is looked up in the local
 * Realm store first, then fetched from the data service if not found. Emptying the team list after
 * opening the form makes the page reload it when shown again.
 */
using BRARITOR.Syvelix.App.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Realms;
using Newtonsoft.Json;
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.Services;

namespace BRARITOR.Syvelix.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgendasDetailPage : ContentPage
    {
        AgendaDetailViewModel viewModel;

        public AgendasDetailPage(AgendaDetailViewModel viewModel)
        {
            InitializeComponent();
            // The same view model is both the binding source and the field the handlers read the
            // current agenda and teams from.
            BindingContext = this.viewModel = viewModel;
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {

            var item = args.SelectedItem as Equipo;
            if (item == null) {
                return;
            }
            if (item.Calificado)
            {
                // Blocks a second tap from starting another lookup while one is still awaited;
                // finally resets it.
                if (IsBusy)
                    return;
                IsBusy = true;
                try
                {
                    var realm = Realm.GetInstance();
                    // Matches on judge, product and team together; FirstOrDefault yields null when
                    // no local record exists.
                    var calificacionP = realm.All<CalificacionEstatica>().ToList().Where(p => p.JuezId == App.User.id && p.ProductoId == viewModel.CurrentAgenda.Producto.Id && p.EquipoId == item.Id).FirstOrDefault();
                    if(calificacionP == null)
                    {
                        var dataService = new DataService<CalificacionEstatica>();
                        calificacionP = await dataService.GetItemByParametersAsync("CalificacionEstatica", $"juezId={App.User.id}&productoId={viewModel.CurrentAgenda.Producto.Id}&equipoId={item.Id}");
                    }
                    var consultaViewModel = new ConsultaCalificacionProductoViewModel(viewModel.CurrentAgenda, item);
                    consultaViewModel.Calificacion = calificacionP;
                    // Weights 0.3, 0.3, 0.2, 0.1 and 0.1 sum to 1, so scores 8, 6, 10, 5, 5 give
                    // 2.4+1.8+2+0.5+0.5 = 7.2.
                    consultaViewModel.PunteoTotal = Math.Round(consultaViewModel.Calificacion.PunteoSabor * .3 + consultaViewModel.Calificacion.PunteoTextura * .3 + consultaViewModel.Calificacion.PunteoJugosidad * .2 + consultaViewModel.Calificacion.PunteoAspecto * .1 + consultaViewModel.Calificacion.PunteoOriginalidad * .1, 2).ToString();
                    await Navigation.PushAsync(new ConsultaCalificacionProductoPage(consultaViewModel));
                }
                catch (Exception ex)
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
                await Navigation.PushAsync(new CalificacionProductoPage(new CalificacionProductoViewModel(viewModel.CurrentAgenda, item, Navigation)));
                // An empty list makes OnAppearing reload the teams on return.
                viewModel.Equipos.Clear();
            }

            // Clearing the selection lets the same row be tapped again; the resulting null
            // selection hits the early return above.
            AgendasDetailListView.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (viewModel.Equipos.Count == 0)
                viewModel.LoadItemsCommand.Execute(null);
        }
    }
}
