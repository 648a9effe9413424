/*
 * Builds the row template for a ratings list in code. Each row is a dark grid holding a red strip
 * with the position, the team name, and an orange block with the converted score. Styles and the
 * converter are looked up by key, first in the page's resources and then in the application's.
 */
using BRARITOR.Syvelix.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalificacionesProfessionalPage : ContentPage
    {
        private DataTemplate CreateCalificacionTemplate()
        {
            // The template calls CreateCalificacionCell for each cell it makes, so every row gets
            // its own grid and bindings.
            return new DataTemplate(CreateCalificacionCell);
        }

        private object CreateCalificacionCell()
        {
            var grid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 10),
                BackgroundColor = Color.FromRgb(26, 26, 26),
                HeightRequest = 50
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            // Column 0 is a fixed 40 units, and the rest is split 1 to 0.35; with 175 units left,
            // the name gets about 130 and the score about 45.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.35, GridUnitType.Star) });

            // No column is set, so this strip and the position label share column 0, and the later
            // label draws on top.
            grid.Children.Add(new BoxView { BackgroundColor = Color.FromRgb(153, 51, 51) });

            var posicionLabel = new Label { Style = (Style)FindStaticResource("lblCalPosicion") };
            posicionLabel.SetBinding(Label.TextProperty, new Binding("Posicion"));
            grid.Children.Add(posicionLabel);

            var nombreLabel = new Label { Style = (Style)FindStaticResource("lblCalNombre") };
            nombreLabel.SetBinding(Label.TextProperty, new Binding("NombreEquipo"));
            Grid.SetColumn(nombreLabel, 1);
            grid.Children.Add(nombreLabel);

            var punteoFondo = new BoxView { BackgroundColor = Color.FromRgb(204, 112, 0) };
            Grid.SetColumn(punteoFondo, 2);
            grid.Children.Add(punteoFondo);

            var punteoLabel = new Label { Style = (Style)FindStaticResource("lblCalPunteo") };
            // If the converter key is not found, the converter is null and PunteoGeneral is shown
            // unconverted.
            punteoLabel.SetBinding(Label.TextProperty, new Binding("PunteoGeneral", converter: (IValueConverter)FindStaticResource("PuntuacionConverter")));
            Grid.SetColumn(punteoLabel, 2);
            grid.Children.Add(punteoLabel);

            return new ViewCell { View = grid };
        }

        private object FindStaticResource(string key)
        {
            // A key in the page's resources takes precedence over the same key in the
            // application's, and a key missing from both returns null.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
