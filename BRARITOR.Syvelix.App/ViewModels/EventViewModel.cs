/*
 * Manages event status for an administrator: whether the event is still open, and who won the PCA
 * draw. Three commands share one IsBusy guard, so only one can run at a time. Loading reads two
 * general parameters from the server, an end-of-event marker and a JSON-encoded winner, and turns
 * them into OpenEvent, OpenPCA and PCAWinner. Ending the event and drawing the winner each ask for
 * confirmation, post to the server and update the same flags from the reply.
 */
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.Services;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.ViewModels
{
    class EventViewModel : BaseViewModel
    {
        /// <summary>
        /// Each read of this property builds a new DataService.
        /// </summary>
        public DataService<ParametrosGenerales> DataStore => new DataService<ParametrosGenerales>();
        public Command LoadParametersCommand { get; set; }
        public Command EndEventCommand { get; set; }
        public Command SetWinnerPCACommand { get; set; }
        /// <summary>
        /// OpenEvent and OpenPCA both start as true in the constructor and change only from server
        /// replies.
        /// </summary>
        private bool openEvent;

        private PCAWinner _PCAWinner;
        private bool openPCA;

        public bool OpenEvent
        {
            get => this.openEvent;
            set => SetProperty(ref openEvent, value);
        }
        public PCAWinner PCAWinner
        {
            get
            {
                return _PCAWinner;
            }
            set
            {
                _PCAWinner = value;
                OnPropertyChanged("PCAWinner");
            }
        }

        public bool OpenPCA
        {
            get => this.openPCA;
            set => SetProperty(ref openPCA, value);
        }

        /// <summary>
        /// Both flags start open and there is no winner, which is the state shown until a load or
        /// command changes them.
        /// </summary>
        public EventViewModel()
        {
            OpenEvent = true;
            OpenPCA = true;
            PCAWinner = null;
            Title = "Evento";
            LoadParametersCommand = new Command(async () => await ExecuteLoadParameterCommand());
            EndEventCommand = new Command(async () => await ExecuteEndEventCommand());
            SetWinnerPCACommand = new Command(async () => await ExecuteSetWinnerPCACommand());
        }

        /// <summary>
        /// All three commands share IsBusy, so tapping another command while this one runs does
        /// nothing.
        /// </summary>
        private async Task ExecuteLoadParameterCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // A null reply leaves OpenEvent unchanged from its previous value.
                var item = await DataStore.GetItemByParametersAsync("ParametrosGenerales/", "EVENTO_FINALIZO");
                if (item != null)
                {
                    var res = 0;
                    // A numeric value greater than 0 closes the event, so "1" gives false and "0"
                    // gives true. A value that isn't a number leaves the event open.
                    if (int.TryParse(item.Valor, out res))
                    {
                        OpenEvent = res > 0 ? false : true;
                    }
                    else
                    {
                        OpenEvent = true;
                    }
                }

                // A winner is only parsed when the parameter exists and has a non-null value.
                // Otherwise OpenPCA is set to true.
                var pca = await DataStore.GetItemByParametersAsync("ParametrosGenerales/", "GANADOR_PCA");
                if (pca != null && pca.Valor != null)
                {
                    try
                    {
                        // The stored value is expected to be PCAWinner JSON, and a parse failure
                        // is caught here so it cannot end the whole load.
                        var res = JsonConvert.DeserializeObject<PCAWinner>(pca.Valor);
                        PCAWinner = res;
                    }
                    catch (Exception ex)
                    {
                        OpenPCA = true;
                    }
                    OpenPCA = false;
                }
                else
                {
                    OpenPCA = true;
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Importante", "No ha sido posible comunicarse con el servidor, por favor verifique su conexión a internet.", "Entendido");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The method asks for confirmation before posting. Answering "No" leaves OpenEvent as it
        /// was and sends nothing.
        /// </summary>
        private async Task ExecuteEndEventCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                var res = await Application.Current.MainPage.DisplayAlert("Terminar evento", "¿Esta seguro que desea terminar el evento?, una vez finalizado los asistentes podran ver las calificaciones", "Si", "No");
                if (res == true)
                {
                    DataService<bool> data = new DataService<bool>();
                    // A false reply keeps the event open, and any other reply marks it as
                    // finished.
                    if (await data.PostAsync("ParametrosGenerales/FinishEvent") == false)
                    {
                        OpenEvent = true;
                    }
                    else
                    {
                        OpenEvent = false;
                    }
                }

            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Importante", "No ha sido posible comunicarse con el servidor, por favor verifique su conexión a internet.", "Entendido");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The draw goes through the same confirm-then-post pattern as ending the event.
        /// </summary>
        private async Task ExecuteSetWinnerPCACommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                var res = await Application.Current.MainPage.DisplayAlert("Obtener ganador", "¿Esta seguro que desea obtener al ganador?, una vez seleccionado se le notificara al usuario ganador", "Si", "No");
                if (res == true)
                {
                    DataService<PCAWinner> data = new DataService<PCAWinner>();
                    // The server picks the winner and returns it, so this client does no selection
                    // of its own.
                    var result = await data.PostAsync("ParametrosGenerales/PCAWinner");
                    // A null reply means no winner was set, and OpenPCA goes back to true so the
                    // draw can be tried again.
                    if (result != null)
                    {
                        PCAWinner = result;
                        OpenPCA = false;

                    }
                    else
                    {
                        OpenPCA = true;
                    }
                }

            }
            catch (Exception ex)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
