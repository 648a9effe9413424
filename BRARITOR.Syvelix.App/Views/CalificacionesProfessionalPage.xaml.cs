/*
 * Page for professional ratings. The constructor gives six lists the same item template and binds
 * a view model built for the professional type. Each click handler then sets all six of the view
 * model's page flags so that exactly one is true, which picks the active section.
 */
using BRARITOR.Syvelix.App.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CalificacionesProfessionalPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and also used as the BindingContext, so the handlers
        /// change the same instance the bindings read.
        /// </summary>
        private CalificacionesViewModel viewModel;
        public CalificacionesProfessionalPage()
        {
            InitializeComponent();
            // Must come after InitializeComponent, which assigns these named list fields. Each
            // list gets its own template from CreateCalificacionTemplate.
            foreach (var list in new[] { listGeneral, listProducto1, listProducto2, listProducto3, listProducto4, listProducto5 })
                list.ItemTemplate = CreateCalificacionTemplate();
            viewModel = new CalificacionesViewModel(CalificacionesViewModel.CalificacionType.Profesional);
            BindingContext = viewModel;
        }

        /// <summary>
        /// Selects page1. Every flag is written, so whichever flag was true before is cleared.
        /// </summary>
        private void General_Clicked(object sender, EventArgs e)
        {
            viewModel.page1 = true;
            viewModel.page2 = false;
            viewModel.page3 = false;
            viewModel.page4 = false;
            viewModel.page5 = false;
            viewModel.page6 = false;

        }

        /// <summary>
        /// Flag order does not follow handler order: Costilla sets page5.
        /// </summary>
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

        /// <summary>
        /// Nuca sets page4.
        /// </summary>
        private void Nuca_Clicked(object sender, EventArgs e)
        {
            viewModel.page1 = false;
            viewModel.page2 = false;
            viewModel.page3 = false;
            viewModel.page4 = true;
            viewModel.page5 = false;
            viewModel.page6 = false;
        }

        /// <summary>
        /// Pollo sets page2.
        /// </summary>
        private void Pollo_Clicked(object sender, EventArgs e)
        {
            viewModel.page1 = false;
            viewModel.page2 = true;
            viewModel.page3 = false;
            viewModel.page4 = false;
            viewModel.page5 = false;
            viewModel.page6 = false;
        }

        /// <summary>
        /// Queso sets page6, the last flag.
        /// </summary>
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
