/*
 * Shows the ranked results of one championship in one of two modes chosen at construction: the
 * overall list or the category list. The two-argument constructor creates one of the two data
 * services and hides the buttons that do not apply to that mode. Which service is non-null then
 * decides what OnAppearing loads and which of the two Ver handlers acts. Both handlers ask for
 * confirmation before pushing a MedalleroPage. A row template for the overall list and a resource
 * lookup that falls back from page to application resources complete the page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static BRARITOR.Syvelix.App.Constants;
namespace BRARITOR.Syvelix.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views/CalificacionesPage.xaml")]
    public partial class CalificacionesPage : ContentPage
    {
        public CalificacionesPage()
        {
            InitializeComponent();
            Title = "Listado";
        }
        /// <summary>
        /// Chains to the parameterless constructor so that InitializeComponent has created the
        /// named views before they are hidden. Any TipoListado other than 1, including 0 or a
        /// negative value, selects the category list.
        /// </summary>
        public CalificacionesPage(int IdCampeonato, int TipoListado) : this()
        {
            _IdCampeonato = IdCampeonato;

            if (TipoListado == 1)
            {
                db = new DbService<ResultadosGeneral>();
                General.IsVisible = false;
            }
            else
            {
                dbCuarteto = new DbService<ResultadosCuarteto>();
                Media.IsVisible = false;
                Pollo.IsVisible = false;
                Res.IsVisible = false;
                Costilla.IsVisible = false;
                Nuca.IsVisible = false;
                Queso.IsVisible = false;
            }
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, so coming back from a pushed MedalleroPage reloads the
            // list. Rows are filtered to this championship and ordered by Posicion.
            if (db != null)
            {
                lstLista.ItemsSource = db.QueryBy(x => x.IdChampionship == _IdCampeonato, x => x.Posicion);
            }
            else
            {
                lstLista.ItemsSource = dbCuarteto.QueryBy(x => x.IdChampionship == _IdCampeonato, x => x.Posicion);
            }
           
            IsBusy = false;
        }

        /// <summary>
        /// Handles the dish buttons, which only the overall list shows; ClassId holds the category
        /// name. It does nothing for the category list.
        /// </summary>
        private async void Ver(object sender, EventArgs e)
        {
            if (db != null)
            {
                var link = sender as ImageButton;

                string Modalidad = "";
                // Any other ClassId gets the default phrase, yet the unchanged ClassId is still
                // what is passed to MedalleroPage.
                switch (link.ClassId)
                {
                    case "General":
                        return;
                    case "Nuca":
                        Modalidad = "de la NUCA";
                        break;
                    case "Pollo":
                        Modalidad = "del POLLO";
                        break;
                    case "Res":
                        Modalidad = "de la RES";
                        break;
                    case "Costilla":
                        Modalidad = "de la COSTILLA";
                        break;
                    case "Queso":
                        Modalidad = "del QUESO";
                        break;
                    default:
                        Modalidad = "de la NUCA";
                        break;
                }
                var answer = await DisplayAlert("Cuarteto " + Modalidad, "¿Está seguro que desea ver el cuarteto " + Modalidad + "?", "Sí", "No");

                if (answer)
                {
                    // Passes 0 as the second argument and the category name as the third. The
                    // item-tap handler instead passes a real IdTeam and an empty string.
                    await Navigation.PushAsync(new MedalleroPage(_IdCampeonato, 0, link.ClassId));
                }
            }            
        }

        /// <summary>
        /// The two-argument constructor sets just one of db and dbCuarteto. The event handlers test
        /// which one is set to tell the current mode.
        /// </summary>
        private int _IdCampeonato = default(int);
        DbService<ResultadosGeneral> db;
        DbService<ResultadosCuarteto> dbCuarteto;
        private async void Ver(object sender, ItemTappedEventArgs e)
        {
            if (dbCuarteto != null)
            {
                ResultadosCuarteto quipo = e.Item as ResultadosCuarteto;
                // The as-cast yields null for a tapped item of any other type, and such a tap is
                // ignored.
                if (quipo != null)
                {
                    var answer = await DisplayAlert("Medallero", "¿Está seguro que desea ver el Medallero de este equipo?", "Sí", "No");

                    if (answer)
                    {
                        await Navigation.PushAsync(new MedalleroPage(quipo.IdChampionship, quipo.IdTeam, ""));
                    }
                }
            }
        }

        private DataTemplate PlantillaResultadoGeneral()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 10),
                    BackgroundColor = Color.FromRgb(26, 26, 26),
                    HeightRequest = 50
                };
                // Column 0 is fixed at 40. Column 1, which has the default single star, and column
                // 2 split what remains in the ratio 1 : 0.35. With 175 units of width, 135 remain,
                // so column 1 gets 100 and column 2 gets 35.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.35, GridUnitType.Star) });

                // No column is set, so this BoxView shares column 0 with the position label added
                // after it. Because later children draw on top, it acts as that label's colored
                // background.
                grid.Children.Add(new BoxView { BackgroundColor = Color.FromRgb(153, 51, 51) });

                var posicion = new Label { Style = BuscarRecurso<Style>("lblCalPosicion") };
                posicion.SetBinding(Label.TextProperty, "Posicion");
                grid.Children.Add(posicion);

                var nombre = new Label { Style = BuscarRecurso<Style>("lblCalNombre") };
                nombre.SetBinding(Label.TextProperty, "NombreEquipo");
                Grid.SetColumn(nombre, 1);
                grid.Children.Add(nombre);

                var fondoPunteo = new BoxView { BackgroundColor = Color.FromRgb(204, 112, 0) };
                Grid.SetColumn(fondoPunteo, 2);
                grid.Children.Add(fondoPunteo);

                var punteo = new Label { Style = BuscarRecurso<Style>("lblCalPunteo") };
                // If the PuntuacionConverter resource is not found, BuscarRecurso returns null and
                // the binding shows PunteoGeneral without conversion.
                punteo.SetBinding(Label.TextProperty, new Binding("PunteoGeneral", converter: BuscarRecurso<IValueConverter>("PuntuacionConverter")));
                Grid.SetColumn(punteo, 2);
                grid.Children.Add(punteo);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// Checks the page's own resources first, then the application's, so a page entry overrides
        /// an application entry with the same key. Returns null when neither has the key or the
        /// stored value is not a T.
        /// </summary>
        private T BuscarRecurso<T>(string clave) where T : class
        {
            object valor;
            if (Resources != null && Resources.TryGetValue(clave, out valor))
            {
                return valor as T;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(clave, out valor))
            {
                return valor as T;
            }
            return null;
        }
    }
}
