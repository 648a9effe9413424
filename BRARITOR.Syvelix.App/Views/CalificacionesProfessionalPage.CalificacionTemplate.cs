/*
 * Builds, in code, the list-row template for ratings: a dark 50-unit grid showing a bound
 * position, team name and converted overall score, with styles and the converter looked up by key.
 */
using BRARITOR.Syvelix.App.Services;
using BRARITOR.Syvelix.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
    public partial class CalificacionesProfessionalPage : ContentPage
    {
        private DataTemplate CreateCalificacionTemplate()
        {
            // The factory lambda runs for each cell the list creates, so every row gets its own
            // grid and bound labels.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 10),
                    BackgroundColor = Color.FromHex("#1A1A1A"),
                    HeightRequest = 50
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                // Column 1 takes the default 1-star width, so the remaining space splits 1 : 0.35;
                // with 270 units left after the 40-unit column, the score column gets 70.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.35, GridUnitType.Star) });

                // Without a column set, this box fills column 0, and the position label added
                // after it is drawn over it.
                grid.Children.Add(new BoxView { BackgroundColor = Color.FromHex("#993333") });

                var posicion = new Label();
                posicion.SetBinding(Label.TextProperty, "Posicion");
                posicion.Style = (Style)FindResource("lblCalPosicion");
                grid.Children.Add(posicion);

                var nombre = new Label();
                nombre.SetBinding(Label.TextProperty, "NombreEquipo");
                nombre.Style = (Style)FindResource("lblCalNombre");
                Grid.SetColumn(nombre, 1);
                grid.Children.Add(nombre);

                // Added before the score label so the orange fill lies beneath it in column 2.
                var fondoPunteo = new BoxView { BackgroundColor = Color.FromHex("#CC7000") };
                Grid.SetColumn(fondoPunteo, 2);
                grid.Children.Add(fondoPunteo);

                var punteo = new Label();
                punteo.SetBinding(Label.TextProperty, new Binding("PunteoGeneral", converter: (IValueConverter)FindResource("PuntuacionConverter")));
                punteo.Style = (Style)FindResource("lblCalPunteo");
                Grid.SetColumn(punteo, 2);
                grid.Children.Add(punteo);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// Page resources win over application resources with the same key; when neither holds the
        /// key, the result is null.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
