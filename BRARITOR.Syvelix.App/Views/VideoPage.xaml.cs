/*
 * Backs the video screen. Each time the screen appears, it binds a new VideoViewModel built on its
 * navigation, then removes any page titled "splash" from the navigation stack.
 */
using BRARITOR.Syvelix.App.ViewModels;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoPage : ContentPage
    {
        public VideoPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindingContext = new VideoViewModel(Navigation);
            // The stack is copied first so pages can be removed during the loop.
            var list = Navigation.NavigationStack.ToList();
            if (list.Count > 1)
            {
                foreach (var stack in list)
                {
                    if(stack.Title == "splash")
                    {
                        Navigation.RemovePage(stack);
                    }
                }
            }
        }
    }
}
