/*
 * Builds the page from its XAML layout, which the class attribute compiles at build time.
 */
using BRARITOR.Syvelix.App.ViewModels;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalificacionesPage : ContentPage
    {
        public CalificacionesPage()
        {
            // XAML-named controls stay null until this call loads them.
            InitializeComponent();
        }
    }
}
