/*
 * Login page that builds its XAML-defined content and binds it to a new LoginViewModel.
 */
using BRARITOR.Syvelix.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views {
    
    
    /// <summary>
    ///     Page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage {
        
        /// <summary>
        /// Holds the same instance set as BindingContext, so the page can reach it without casting.
        /// </summary>
        private LoginViewModel viewModel;
        
        public Login() {
            this.InitializeComponent();
            // Inicializa el viewModel
            this.BindingContext = viewModel = new LoginViewModel();
        }
    }
}
