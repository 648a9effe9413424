/*
 * Xamarin.Forms page whose compiled XAML markup is loaded by its constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace BRARITOR.Syvelix.App.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AboutPage : ContentPage
	{
		public AboutPage()
		{
			this.InitializeComponent();
		}
	}
}
