/*
 * Shows a rating form bound to the given view model and, on button click, shows an alert instead
 * of saving when the score is zero, otherwise runs the view model's save command.
 */
using System;
using BRARITOR.Syvelix.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalificacionStandPage : ContentPage
    {
        CalificacionStandViewModel viewModel;
        public CalificacionStandPage(CalificacionStandViewModel viewModel)
        {
            InitializeComponent();

            // The same instance is kept in the field so the click handler reads the rating the
            // page is bound to.
            BindingContext = this.viewModel = viewModel;
        }


        void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            var countValidationError = 0;
            // Only a score of exactly 0 counts as an error, so a negative score still reaches the
            // save command.
            countValidationError = viewModel.Calificacion.Punteo == 0 ? countValidationError + 1 : countValidationError;

            if (countValidationError > 0)
            {
                DisplayAlert("Alerta", "El punteo para cada aspecto debe ser mayor a 0", "Aceptar");
                return;
            }

            viewModel.SaveCommand.Execute(null);
        }

        
    }
}
