/*
 * Backs an about screen. The constructor sets the page title and builds four commands, each
 * opening one fixed web address through the shared OpenBrowser helper, which hands it to the
 * system browser.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        public AboutViewModel()
        {
            Title = "Acerca de";

            // Each Command wraps an async lambda that Command does not await, so the browser
            // launch carries on after Execute returns.
            OpenWebCommand = new Command(async () => await OpenBrowser(new Uri("http://www.example-company.example/")));
            OpenInsCommand = new Command(async () => await OpenBrowser(new Uri("https://www.instagram.com/example_company/?hl=es-la")));
            OpenTwCommand = new Command(async () => await OpenBrowser(new Uri("https://twitter.com/examplecompany")));
            OpenFbCommand = new Command(async () => await OpenBrowser(new Uri("https://www.facebook.com/examplecompany/")));
        }
        public async Task OpenBrowser(Uri uri)
        {
            try
            {
                // SystemPreferred lets the platform choose an in-app browser view where it has
                // one.
                await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                // An unexpected error occured. No browser may be installed on the device.
            }
        }
        public ICommand OpenWebCommand { get; }
        public ICommand OpenInsCommand { get; }
        public ICommand OpenTwCommand { get; }
        public ICommand OpenFbCommand { get; }
    }
}
