/*
 * Builds, in code, the row template for a standings list, where each row is a dark three-column
 * grid holding a position marker, the team name and a score cell. Label styles and the score
 * converter are looked up by key through FindResource, which checks the page's resources before
 * the application's.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
    public partial class CalificacionesPage : ContentPage
    {
        private DataTemplate CreateCalificacionTemplate()
        {
            // The factory runs once for each row the list creates, so every row gets its own
            // controls, and each binding resolves against that row's item.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 10),
                    BackgroundColor = Color.FromHex("#1A1A1A"),
                    HeightRequest = 50
                };
                // Of the width left after the fixed 40, the name column takes 1 and the score
                // column 0.35 star weight, so the name gets about 74 percent (1 / 1.35).
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.35, GridUnitType.Star) });

                // No column is set here or on lblPosicion, so both sit in column 0, with the box
                // drawn behind the label because it is added first.
                grid.Children.Add(new BoxView { BackgroundColor = Color.FromHex("#993333") });

                var lblPosicion = new Label();
                lblPosicion.SetBinding(Label.TextProperty, "Posicion");
                lblPosicion.Style = (Style)FindResource("lblCalPosicion");
                grid.Children.Add(lblPosicion);

                var lblNombre = new Label();
                lblNombre.SetBinding(Label.TextProperty, "NombreEquipo");
                lblNombre.Style = (Style)FindResource("lblCalNombre");
                Grid.SetColumn(lblNombre, 1);
                grid.Children.Add(lblNombre);

                // Added before lblPunteo so the score text draws over this coloured box.
                var boxPunteo = new BoxView { BackgroundColor = Color.FromHex("#CC7000") };
                Grid.SetColumn(boxPunteo, 2);
                grid.Children.Add(boxPunteo);

                var lblPunteo = new Label();
                var binding = new Binding
                {
                    Converter = (IValueConverter)FindResource("PuntuacionConverter"),
                    Path = "PunteoGeneral"
                };
                lblPunteo.SetBinding(Label.TextProperty, binding);
                lblPunteo.Style = (Style)FindResource("lblCalPunteo");
                Grid.SetColumn(lblPunteo, 2);
                grid.Children.Add(lblPunteo);

                return new ViewCell { View = grid };
            });
        }

        private object FindResource(string key)
        {
            // If both dictionaries hold the key, the page's value wins, and a missing key gives
            // null, which the callers' casts pass through as a null style or converter.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
