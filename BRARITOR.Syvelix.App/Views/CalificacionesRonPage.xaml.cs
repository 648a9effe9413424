/*
 * Creates the compiled XAML page, then gives it a new CalificacionesRonViewModel as binding
 * context for its bindings.
 */
using BRARITOR.Syvelix.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalificacionesRonPage : ContentPage
    {
        CalificacionesRonViewModel viewModel;
        public CalificacionesRonPage ()
		{
			InitializeComponent ();
            viewModel = new CalificacionesRonViewModel();
            // Each page instance gets its own view model, kept in the field as well.
            BindingContext = viewModel;
		}
    }
}
