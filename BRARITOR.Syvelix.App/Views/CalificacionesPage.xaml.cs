/*
 * Displays a ratings screen with six lists, one general and five product lists, bound to a single
 * view model. The constructor gives every list the same kind of item template, then creates the
 * view model for the Amateur type and sets it as the binding context. Each category button handler
 * writes all six page flags on that shared view model, setting only its own flag to true.
 */
using System;
using BRARITOR.Syvelix.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalificacionesPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and changed by every click handler, so the handlers
        /// depend on the constructor having run first.
        /// </summary>
        CalificacionesViewModel viewModel;
        public CalificacionesPage()
        {
            InitializeComponent();
            // This runs after InitializeComponent, which creates the named lists. Each list gets
            // its own template from a separate CreateCalificacionTemplate call.
            foreach (var list in new[] { listGeneral, listProducto1, listProducto2, listProducto3, listProducto4, listProducto5 })
                list.ItemTemplate = CreateCalificacionTemplate();

            // The ratings are built for the Amateur type only, and nothing on this page changes
            // that type afterwards.
            viewModel = new CalificacionesViewModel(CalificacionesViewModel.CalificacionType.Amateur);
            BindingContext = viewModel;

        }

        //Botones para cambiar las categorías
        private void General_Clicked(object sender, EventArgs e)
        {
            // Every handler writes all six flags so that exactly one ends up true. The mapping is
            // General to page1, Pollo to page2, Res to page3, Nuca to page4, Costilla to page5 and
            // Queso to page6, which does not follow the order of the handlers here.
            viewModel.page1 = true;
            viewModel.page2 = false;
            viewModel.page3 = false;
            viewModel.page4 = false;
            viewModel.page5 = false;
            viewModel.page6 = false;
        }

        private void Costilla_Clicked(object sender, EventArgs e)
        {
            viewModel.page1 = false;
            viewModel.page2 = false;
            viewModel.page3 = false;
            viewModel.page4 = false;
            viewModel.page5 = true;
            viewModel.page6 = false;
        }

        private void Res_Clicked(object sender, EventArgs e)
        {
            viewModel.page1 = false;
            viewModel.page2 = false;
            viewModel.page3 = true;
            viewModel.page4 = false;
            viewModel.page5 = false;
            viewModel.page6 = false;
        }

        private void Nuca_Clicked(object sender, EventArgs e)
        {
            viewModel.page1 = false;
            viewModel.page2 = false;
            viewModel.page3 = false;
            viewModel.page4 = true;
            viewModel.page5 = false;
            viewModel.page6 = false;
        }

        private void Pollo_Clicked(object sender, EventArgs e)
        {
            viewModel.page1 = false;
            viewModel.page2 = true;
            viewModel.page3 = false;
            viewModel.page4 = false;
            viewModel.page5 = false;
            viewModel.page6 = false;
        }

        private void Queso_Clicked(object sender, EventArgs e)
        {
            viewModel.page1 = false;
            viewModel.page2 = false;
            viewModel.page3 = false;
            viewModel.page4 = false;
            viewModel.page5 = false;
            viewModel.page6 = true;
        }
    }
}
