/*
 * Builds, in code, the row template for a standings list: each row is a three-column dark grid
 * with a colored position cell, the team name and a colored score cell, bound to Posicion,
 * NombreEquipo and PunteoGeneral. Styles and the score converter are fetched by key through
 * LookupResource, which checks the page's resources before the application's.
 */
using BRARITOR.Syvelix.App.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
    public partial class CalificacionesPage : ContentPage
    {
        private DataTemplate CreateCalificacionTemplate ()
        {
            // The factory runs for each row the list creates, so every row gets its own grid and
            // controls.
            return new DataTemplate (() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness (0, 0, 0, 10),
                    BackgroundColor = Color.FromHex ("#1A1A1A"),
                    HeightRequest = 50
                };
                grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (40) });
                grid.ColumnDefinitions.Add (new ColumnDefinition ());
                // The middle column and this one share the width left after the fixed 40; with 175
                // wide, 135 remain, split 100 and 35.
                grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (0.35, GridUnitType.Star) });

                var posicionBox = new BoxView { BackgroundColor = Color.FromHex ("#993333") };
                // The box and label share column 0; the box is added first so the label draws over
                // it.
                grid.Children.Add (posicionBox);

                var posicionLabel = new Label ();
                posicionLabel.SetBinding (Label.TextProperty, "Posicion");
                // A missing key gives a null style; a resource of another type throws
                // InvalidCastException.
                posicionLabel.Style = (Style)LookupResource ("lblCalPosicion");
                grid.Children.Add (posicionLabel);

                var nombreLabel = new Label ();
                nombreLabel.SetBinding (Label.TextProperty, "NombreEquipo");
                nombreLabel.Style = (Style)LookupResource ("lblCalNombre");
                Grid.SetColumn (nombreLabel, 1);
                grid.Children.Add (nombreLabel);

                var punteoBox = new BoxView { BackgroundColor = Color.FromHex ("#CC7000") };
                Grid.SetColumn (punteoBox, 2);
                grid.Children.Add (punteoBox);

                var punteoLabel = new Label ();
                // If the converter key is missing, the binding gets a null converter.
                punteoLabel.SetBinding (Label.TextProperty, new Binding ("PunteoGeneral", converter: (IValueConverter)LookupResource ("PuntuacionConverter")));
                punteoLabel.Style = (Style)LookupResource ("lblCalPunteo");
                Grid.SetColumn (punteoLabel, 2);
                grid.Children.Add (punteoLabel);

                return new ViewCell { View = grid };
            });
        }

        private object LookupResource (string key)
        {
            // A key found in the page's resources wins over the same key in the application's.
            if (Resources != null && Resources.TryGetValue (key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue (key, out value))
                return value;
            return null;
        }
    }
}
