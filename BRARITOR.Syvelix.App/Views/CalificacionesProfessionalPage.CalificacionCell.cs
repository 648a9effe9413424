/*
 * Builds, in code, a list cell for one ranking row, binding its labels to the row item's Posicion,
 * NombreEquipo and PunteoGeneral properties. Styles and the score converter are found by key,
 * first in the page's resources and then in the application's, and a missing key leaves that style
 * or converter null.
 */
using BRARITOR.Syvelix.App.Converters;
using BRARITOR.Syvelix.App.Interfaces;
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.ViewModels;
using BRARITOR.Syvelix.App.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalificacionesProfessionalPage : ContentPage
    {
        public CalificacionesProfessionalPage()
        {
            InitializeComponent();
        }

        private ViewCell CreateCalificacionCell()
        {
            var grid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 10),
                BackgroundColor = Color.FromHex("#1A1A1A"),
                HeightRequest = 50
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            // The name column defaults to one star, so after the fixed 40 the name gets 1/1.35
            // (about 74%) of the remaining width and the score about 26%.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.35, GridUnitType.Star) });

            // With no column set, this box sits in column 0, behind the position label, which is
            // added later and so draws on top.
            grid.Children.Add(new BoxView { BackgroundColor = Color.FromHex("#993333") });

            var posicionLabel = new Label { Style = FindResource("lblCalPosicion") as Style };
            posicionLabel.SetBinding(Label.TextProperty, "Posicion");
            grid.Children.Add(posicionLabel);

            var nombreLabel = new Label { Style = FindResource("lblCalNombre") as Style };
            nombreLabel.SetBinding(Label.TextProperty, "NombreEquipo");
            Grid.SetColumn(nombreLabel, 1);
            grid.Children.Add(nombreLabel);

            // Added before the score label so the label draws over this background.
            var punteoFondo = new BoxView { BackgroundColor = Color.FromHex("#CC7000") };
            Grid.SetColumn(punteoFondo, 2);
            grid.Children.Add(punteoFondo);

            var punteoLabel = new Label { Style = FindResource("lblCalPunteo") as Style };
            punteoLabel.SetBinding(Label.TextProperty, new Binding("PunteoGeneral", converter: FindResource("PuntuacionConverter") as IValueConverter));
            Grid.SetColumn(punteoLabel, 2);
            grid.Children.Add(punteoLabel);

            return new ViewCell { View = grid };
        }

        private object FindResource(string key)
        {
            // Page resources are checked first, so a page entry overrides an application entry
            // with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
