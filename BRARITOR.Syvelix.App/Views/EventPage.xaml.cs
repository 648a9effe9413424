/*
 * Binds the page to one EventViewModel made with the page, and runs its LoadParametersCommand with
 * no parameter each time the page appears, not only the first time.
 */
using BRARITOR.Syvelix.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventPage : ContentPage
    {
        EventViewModel viewModel;

        public EventPage()
        {
            InitializeComponent();

            BindingContext = viewModel = new EventViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            viewModel.LoadParametersCommand.Execute(null);
        }
    }
}
