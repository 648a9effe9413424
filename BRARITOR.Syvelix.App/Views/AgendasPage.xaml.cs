/*
 * Shows the agenda list through one view model, loads it on first appearance, and opens a detail
 * page for a tapped agenda.
 */
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgendasPage : ContentPage
    {
        private AgendasViewModel viewModel;

        public AgendasPage()
        {
            InitializeComponent();

            viewModel = new AgendasViewModel();
            BindingContext = viewModel; 
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as Agenda;
            // Clearing the selection below fires this handler again with a null item, so this
            // check prevents a second navigation.
            if (item == null)
                return;

            await this.Navigation.PushAsync(new AgendasDetailPage(new AgendaDetailViewModel(item)));
            ItemsListView.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing(); 
                        
            // Loading only when empty keeps the list as it is when returning from the detail page.
            if (viewModel.Agendas.Count == 0)
                viewModel.LoadItemsCommand.Execute(null);


            ((MainPage)Application.Current.MainPage).IconoSync = App.IconoSincronizacion;

        }
    }

}
