/*
 * Builds the page's interface from its XAML markup, which is compiled at build time.
 */
using BRARITOR.Syvelix.App.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CalificacionesProfessionalPage : ContentPage
	{
		public CalificacionesProfessionalPage()
		{
			// Elements named in the XAML stay null until this call runs.
			InitializeComponent();
		}
	}
}
