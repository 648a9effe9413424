/*
 * Drives the login screen: LoginUserCommand runs ExecuteLoginCommand, which validates the bound
 * UserName and Password and then chooses one of three outcomes. Empty fields show an alert. A
 * fixed local credential pair skips the server and stores an Admin user with id 0. Any other pair
 * goes to LoginService, and the returned user is tagged with the App Center install id and device
 * platform and PATCHed to "Juez". The user is saved to Realm and MainPage replaces the login page
 * only when that PATCH succeeds.
 */
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.Services;
using BRARITOR.Syvelix.App.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Realms;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private string _UserName;
        private string _Password;
        /// <summary>
        /// Each read of this property builds a new DataService, and therefore a new HttpClient.
        /// </summary>
        public DataService<Usuario> DataStore => new DataService<Usuario>();
        public Usuario Usuario { get; set; }
        public Command LoginUserCommand { get; set; }
        public string UserName { get => _UserName; set { _UserName = value; OnPropertyChanged("UserName"); } }
        public string Password { get => _Password; set { _Password = value; OnPropertyChanged("Password"); } }


        public LoginViewModel()
        {
            Usuario = new Usuario();
            LoginUserCommand = new Command(async () => await ExecuteLoginCommand());
        }


        async Task ExecuteLoginCommand()
        {
            
            // IsBusy guards against re-entry while a login is already running, for example on
            // repeated taps.
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                if (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(Password))
                {
                    await Application.Current.MainPage.DisplayAlert("Importante", "Es necesario ingresar tus credenciales de acceso.", "Entendido");
                }
                else if (UserName?.ToLower() == "mirorex" && Password == "<admin-password>")
                {
                    App.User = new Usuario { nombre = "Admin", id = 0 };
                    var realmDB = Realm.GetInstance();
                    realmDB.Write(() =>
                    {
                        // update: true upserts by primary key, so logging in again overwrites the
                        // stored user instead of failing on a duplicate.
                        realmDB.Add(App.User, update: true);
                    });
                    Application.Current.MainPage = new MainPage();
                }
                else
                {
                    try
                    {
                        Usuario = new Usuario();
                        LoginService loginService = new LoginService();
                        var usuario = await loginService.GetItemAsync(UserName, Password);

                        if (usuario != null)
                        {
                            var id = await AppCenter.GetInstallIdAsync();

                            // App.User is assigned before the server update, so it holds the
                            // returned user even when the update below fails and the login page
                            // stays.
                            App.User = usuario;
                            App.User.appCenterId = id + "";
                            App.User.deviceSo = DeviceInfo.Platform + "";

                            // Registers this device's install id and platform against the judge
                            // record; the login only completes if the server accepts this update.
                            var success = await DataStore.UpdateItemAsync("Juez", App.User);
                            if (success)
                            {
                                var realmDB = Realm.GetInstance();
                                realmDB.Write(() =>
                                {
                                    realmDB.Add(usuario, update: true);
                                });

                                Application.Current.MainPage = new MainPage();
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("Importante", "No ha sido posible comunicarse con el servidor, por favor verifique su conexión a internet.", "Entendido");
                            }
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Importante", "Las credenciales son incorrectas, por favor vuelve a intentarlo.", "Entendido");
                            // Bad credentials clear both fields; the property setters raise change
                            // notifications so the bound entries empty as well.
                            UserName = "";
                            Password = "";
                        }

                    }
                    catch (Exception e)
                    {
                        // Errors from the login request or the App Center call land here and show
                        // the same connectivity message.
                        await Application.Current.MainPage.DisplayAlert("Importante", "No ha sido posible comunicarse con el servidor, por favor verifique su conexión a internet.", "Entendido");
                    }
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert("Importante", "No ha sido posible comunicarse con el servidor, por favor verifique su conexión a internet.", "Entendido");
            }
            finally
            {
                IsBusy = false;
            }

        }

    }
}
