/*
 * Xamarin.Forms page built from compiled XAML that binds its controls to a view model supplied by
 * the caller.
 */
using BRARITOR.Syvelix.App.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConsultaCalificacionStandPage : ContentPage
	{
		ConsultaCalificacionStandViewModel viewModel;
		public ConsultaCalificacionStandPage(ConsultaCalificacionStandViewModel viewModel)
		{
			InitializeComponent();

			// The field and BindingContext hold the same instance.
			BindingContext = this.viewModel = viewModel;
		}
	}
}
