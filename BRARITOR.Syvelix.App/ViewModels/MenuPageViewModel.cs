/*
 * Exposes the logged-in user to the menu page by copying App.User once at construction, so it will
 * not reflect a later change to App.User.
 */
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.Services;
using BRARITOR.Syvelix.App.Views;
using Microsoft.AppCenter.Analytics;
using Realms;
using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.ViewModels
{
    public class MenuPageViewModel : BaseViewModel
    {

        Usuario _User;
        public Usuario User { get => _User; set { _User = value;  OnPropertyChanged("User"); } }

        public Command LoginUserCommand { get; set; }

        public MenuPageViewModel()
        {
            User = App.User;
        }

    }
}
