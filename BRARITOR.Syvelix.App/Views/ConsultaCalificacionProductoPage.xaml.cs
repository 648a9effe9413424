/*
 * Page whose constructor builds its compiled XAML layout, then uses the supplied view model as the
 * binding source.
 */
using BRARITOR.Syvelix.App.Controls;
using BRARITOR.Syvelix.App.Converters;
using BRARITOR.Syvelix.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsultaCalificacionProductoPage : ContentPage
    {
        ConsultaCalificacionProductoViewModel viewModel;

        public ConsultaCalificacionProductoPage(ConsultaCalificacionProductoViewModel viewModel)
        {
            InitializeComponent();

            // The one instance feeds the XAML bindings and is also kept in the viewModel field.
            BindingContext = this.viewModel = viewModel;
        }
    }
}
