namespace BRARITOR.Syvelix.App.Views {
    
    
    /// <summary>
    ///     Page.
    /// </summary>
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Login : global::Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// Same instance as BindingContext.
        /// </summary>
        private global::BRARITOR.Syvelix.App.ViewModels.LoginViewModel viewModel;
        
        public Login() {
            // Builds the XAML elements; the view model set next supplies the UserName, Password,
            // LoginUserCommand and IsBusy values they bind to.
            this.InitializeComponent();
            // Inicializa el viewModel
            this.BindingContext = viewModel = new BRARITOR.Syvelix.App.ViewModels.LoginViewModel();
        }
    }
}
