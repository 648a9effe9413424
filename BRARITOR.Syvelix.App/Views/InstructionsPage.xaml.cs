/*
 * Instructions page whose code-behind only loads its XAML-compiled layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InstructionsPage : ContentPage
	{
		public InstructionsPage()
		{
			InitializeComponent();
		}
	}
}
