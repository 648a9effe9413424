/*
 * Builds the row layout for this page's ranking list. A factory creates a ViewCell for each item,
 * holding a three-column grid whose labels bind to the item's Posicion, NombreEquipo and
 * PunteoGeneral. Styles and the score converter come from a lookup that checks the page's
 * resources before the application's.
 */
using BRARITOR.Syvelix.App.Controls;
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.Services;
using BRARITOR.Syvelix.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalificacionesProfessionalPage : ContentPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CalificacionesProfessionalPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Row of the ranking: position, team name and overall score.
        /// </summary>
        private DataTemplate CreateCalificacionItemTemplate()
        {
            // The lambda runs once per cell, so every row gets its own grid and controls, and the
            // bindings resolve against that row's item.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 10),
                    BackgroundColor = Color.FromHex("#1A1A1A"),
                    HeightRequest = 50
                };
                // Column 0 is fixed at 40 and columns 1 and 2 split the remaining width 1:0.35, so
                // 270 left over gives 200 and 70.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.35, GridUnitType.Star) });

                // With no column set, this box sits in column 0 behind the position label, which
                // is added after it and drawn on top.
                grid.Children.Add(new BoxView { BackgroundColor = Color.FromHex("#993333") });

                var lblPosicion = new Label { Style = (Style)FindStaticResource("lblCalPosicion") };
                lblPosicion.SetBinding(Label.TextProperty, new Binding("Posicion"));
                grid.Children.Add(lblPosicion);

                var lblNombre = new Label { Style = (Style)FindStaticResource("lblCalNombre") };
                lblNombre.SetBinding(Label.TextProperty, new Binding("NombreEquipo"));
                Grid.SetColumn(lblNombre, 1);
                grid.Children.Add(lblNombre);

                var boxPunteo = new BoxView { BackgroundColor = Color.FromHex("#CC7000") };
                Grid.SetColumn(boxPunteo, 2);
                grid.Children.Add(boxPunteo);

                var lblPunteo = new Label { Style = (Style)FindStaticResource("lblCalPunteo") };
                // If PuntuacionConverter is not found, the cast yields null and the score is shown
                // without conversion.
                lblPunteo.SetBinding(Label.TextProperty, new Binding("PunteoGeneral", converter: (IValueConverter)FindStaticResource("PuntuacionConverter")));
                Grid.SetColumn(lblPunteo, 2);
                grid.Children.Add(lblPunteo);

                return new ViewCell { View = grid };
            });
        }

        private object FindStaticResource(string key)
        {
            // Page resources are checked first, so a page key hides an application key of the same
            // name. A key found in neither returns null, which leaves the style unset.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
