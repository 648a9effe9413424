/*
 * Builds in code the row template for a list of team standings, where each row shows a position, a
 * team name and a formatted score. Each row is a dark grid with a red strip behind the position
 * and an orange block behind the score. Styles and the score converter are fetched by key through
 * BuscarRecurso, which checks the page's resources before the application's.
 */
using AtolladosInterchance.Models;
using BRARITOR.Syvelix.App.Controls;
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.Utils;
using BRARITOR.Syvelix.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
    public partial class CalificacionesPage : ContentPage
    {
        private DataTemplate CrearPlantillaCalificacion()
        {
            // The factory lambda runs once per row, so each cell gets its own grid, labels and
            // bindings.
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
                // The middle column defaults to 1*, so after the fixed 40 the name gets 1/1.35 of
                // the rest and the score 0.35/1.35. For example, 310 units wide leaves 270, giving
                // about 200 and 70.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.35, GridUnitType.Star) });

                // With no column set, this strip lands in column 0, and it is added first so the
                // position label draws over it.
                grid.Children.Add(new BoxView { BackgroundColor = Color.FromHex("#993333") });

                var posicion = new Label();
                posicion.SetBinding(Label.TextProperty, "Posicion");
                posicion.Style = (Style)BuscarRecurso("lblCalPosicion");
                grid.Children.Add(posicion);

                var nombre = new Label();
                nombre.SetBinding(Label.TextProperty, "NombreEquipo");
                nombre.Style = (Style)BuscarRecurso("lblCalNombre");
                Grid.SetColumn(nombre, 1);
                grid.Children.Add(nombre);

                // Added before the score label so the label renders on top of this background.
                var fondoPunteo = new BoxView { BackgroundColor = Color.FromHex("#CC7000") };
                Grid.SetColumn(fondoPunteo, 2);
                grid.Children.Add(fondoPunteo);

                var punteo = new Label();
                // If the key is not found, the cast gives null and the score is bound without
                // conversion.
                punteo.SetBinding(Label.TextProperty, "PunteoGeneral",
                    converter: (IValueConverter)BuscarRecurso("PuntuacionConverter"));
                punteo.Style = (Style)BuscarRecurso("lblCalPunteo");
                Grid.SetColumn(punteo, 2);
                grid.Children.Add(punteo);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// The page is checked before the application, so a page entry overrides an application
        /// entry with the same key. It returns null when neither has the key.
        /// </summary>
        private object BuscarRecurso(string clave)
        {
            if (Resources != null && Resources.TryGetValue(clave, out var valor))
                return valor;
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(clave, out valor))
                return valor;
            return null;
        }
    }
}
