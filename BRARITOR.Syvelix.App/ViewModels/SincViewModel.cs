/*
 * Holds the status text shown by SincPage during a sync; it starts as "Sincronizando..." and
 * StandViewModel.SincItems replaces it with an error message on failure.
 */
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.Services;
using BRARITOR.Syvelix.App.Views;
using Realms;
using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.ViewModels
{
    public class SincViewModel : BaseViewModel
    {
        public string _SincMessage;

        public string SincMessage { get => _SincMessage; set { _SincMessage = value; OnPropertyChanged("SincMessage"); } }


        public SincViewModel()
        {
            this.SincMessage = "Sincronizando...";
        }
        
    }
}
