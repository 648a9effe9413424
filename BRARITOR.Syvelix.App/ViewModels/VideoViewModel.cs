/*
 * Backs the video page: Login_command pushes a new Login page onto the navigation stack passed to
 * the constructor, without awaiting the push.
 */
using BRARITOR.Syvelix.App.ViewModels;
using BRARITOR.Syvelix.App.Views;
using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.ViewModels
{
    public class VideoViewModel : BaseViewModel
    {
        public Command Login_command { get; set; }

        public INavigation Navigation { get; set; }

        public VideoViewModel(INavigation navigation)
        {
            Navigation = navigation;
            Login_command = new Command(() => Login());
        }

        protected void Login()
        {
            Navigation.PushAsync(new Login());
        }
    }

  
}
