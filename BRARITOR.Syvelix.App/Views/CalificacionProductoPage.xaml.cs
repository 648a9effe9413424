/*
 * Builds a product rating page entirely in code: a header bound to `CurrentAgenda`, five score
 * sliders, a weighted total, and a save button. Each slider is bound to a score on the view model,
 * and any slider change recomputes the total shown in `Total`. The button copies the slider values
 * into `viewModel.Calificacion` and runs `SaveCommand`. `InitializeComponent` creates the sliders
 * and `Total`, so it must run before either handler.
 */
using System;
using BRARITOR.Syvelix.App.Controls;
using BRARITOR.Syvelix.App.Converters;
using BRARITOR.Syvelix.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalificacionProductoPage : ContentPage
    {
        private Slider sliderSabor;
        private Slider sliderTextura;
        private Slider sliderJugosidad;
        private Slider sliderAspecto;
        private Slider sliderOriginalidad;
        private Label Total;
        CalificacionProductoViewModel viewModel;

        public CalificacionProductoPage(CalificacionProductoViewModel viewModel)
        {
            InitializeComponent();

            // The same instance is kept in the field because `Button_Clicked` writes to its
            // `Calificacion` and runs its `SaveCommand`.
            BindingContext = this.viewModel = viewModel;
        }

        public void Slider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // The weights add up to 1.0, so with each slider at 0–100 the total also stays within
            // 0–100. For example, Sabor 100 with the rest at 0 gives 30, and all sliders at 50
            // give 50.
            double punteo = sliderSabor.Value * .3 + sliderTextura.Value * .3 + sliderJugosidad.Value * .2 + sliderAspecto.Value * .1 + sliderOriginalidad.Value * .1;

            Total.Text = punteo.ToString();
        }

        public async void Button_Clicked(object sender, EventArgs e)
        {
            // The `(int)` cast truncates, so 72.9 is saved as 72. The displayed total uses the
            // untruncated values and can differ from the saved scores.
            viewModel.Calificacion.PunteoAspecto = (int)sliderAspecto.Value;
            viewModel.Calificacion.PunteoJugosidad = (int)sliderJugosidad.Value;
            viewModel.Calificacion.PunteoOriginalidad = (int)sliderOriginalidad.Value;
            viewModel.Calificacion.PunteoSabor = (int)sliderSabor.Value;
            viewModel.Calificacion.PunteoTextura = (int)sliderTextura.Value;

            viewModel.SaveCommand.Execute(null);
        }

        private void InitializeComponent()
        {
            Color naranja = Color.FromHex("#FFAC2F");
            Color naranjaOscuro = Color.FromHex("#F5A62E");
            Color fondoSeccion = Color.FromHex("#1D1E1D");

            var estiloTitulo = new Style(typeof(Label));
            estiloTitulo.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
            estiloTitulo.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(15, 0, 0, 0) });
            estiloTitulo.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });

            var estiloPunteo = new Style(typeof(Label));
            estiloPunteo.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
            estiloPunteo.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            estiloPunteo.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Large, typeof(Label)) });

            var estiloSlider = new Style(typeof(Slider));
            estiloSlider.Setters.Add(new Setter { Property = Slider.ThumbColorProperty, Value = naranja });
            estiloSlider.Setters.Add(new Setter { Property = Slider.MinimumTrackColorProperty, Value = naranja });
            estiloSlider.Setters.Add(new Setter { Property = Slider.ThumbImageProperty, Value = new FileImageSource { File = "Thumb.png" } });
            estiloSlider.Setters.Add(new Setter { Property = Slider.MaximumProperty, Value = 100d });

            Resources = new ResourceDictionary
            {
                { "lblTituloCalificacion", estiloTitulo },
                { "lblPunteo", estiloPunteo },
                { "sliderCalificacion", estiloSlider },
                { "PuntuacionConverter", new PuntuacionConverter() }
            };

            this.SetBinding(TitleProperty, "Title");
            BackgroundColor = (Color)BuscarRecurso("BackgroundColorPrimary");

            // Encabezado con la imagen del producto y el horario
            var encabezado = new Grid { RowSpacing = 0 };
            encabezado.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5, GridUnitType.Star) });
            encabezado.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4) });

            var imagenContenedor = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };

            var imagenProducto = new Image { Aspect = Aspect.AspectFill };
            imagenProducto.SetBinding(Image.SourceProperty, "CurrentAgenda.Producto.ProductoImg");
            imagenContenedor.Children.Add(imagenProducto);

            var opacidad = new BoxView { Style = (Style)BuscarRecurso("OpacityBox") };
            imagenContenedor.Children.Add(opacidad);

            var datosProducto = new Grid { Margin = new Thickness(10) };
            datosProducto.ColumnDefinitions.Add(new ColumnDefinition());
            datosProducto.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });

            var nombreProducto = new StackLayout { VerticalOptions = LayoutOptions.EndAndExpand, Spacing = 0 };
            nombreProducto.Children.Add(new Label { Text = "Producto", Style = (Style)BuscarRecurso("lblTextOrange") });

            var lblNombre = new CustomLabel { TextColor = Color.White };
            lblNombre.SetBinding(Label.TextProperty, "CurrentAgenda.Producto.Nombre");
            lblNombre.FontFamily = (OnPlatform<string>)BuscarRecurso("FjallaOne");
            lblNombre.SetValue(CustomLabel.NamedFontSizeProperty, NamedSize.Large);
            lblNombre.SetValue(CustomLabel.FontSizeFactorProperty, 1.2);
            nombreProducto.Children.Add(lblNombre);
            datosProducto.Children.Add(nombreProducto);

            var horario = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetColumn(horario, 1);
            horario.Children.Add(new Image
            {
                Source = ImageSource.FromFile("reloj.png"),
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 20
            });

            var horaInicio = new Label();
            horaInicio.SetBinding(Label.TextProperty, new Binding("CurrentAgenda.HoraInicio", converter: (IValueConverter)BuscarRecurso("Converter")));
            horaInicio.Style = (Style)BuscarRecurso("lblHorario");
            horario.Children.Add(horaInicio);

            horario.Children.Add(new Label { Text = "-", Style = (Style)BuscarRecurso("lblHorario") });

            var horaFin = new Label();
            horaFin.SetBinding(Label.TextProperty, new Binding("CurrentAgenda.HoraFin", converter: (IValueConverter)BuscarRecurso("Converter")));
            horaFin.Style = (Style)BuscarRecurso("lblHorario");
            horario.Children.Add(horaFin);

            datosProducto.Children.Add(horario);
            imagenContenedor.Children.Add(datosProducto);
            encabezado.Children.Add(imagenContenedor);

            var linea = new BoxView { HeightRequest = 5, BackgroundColor = naranjaOscuro };
            Grid.SetRow(linea, 1);
            encabezado.Children.Add(linea);

            var principal = new StackLayout { BackgroundColor = Color.FromHex("#010202"), Spacing = 5 };
            principal.Children.Add(encabezado);

            var lblEquipo = new Label { TextColor = Color.White };
            lblEquipo.SetBinding(Label.TextProperty, "CurrentEquipo.Alias");
            lblEquipo.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            lblEquipo.FontFamily = (OnPlatform<string>)BuscarRecurso("FjallaOne");
            lblEquipo.Margin = new Thickness(20, 10);
            principal.Children.Add(lblEquipo);

            // Secciones de calificacion
            sliderSabor = new Slider();
            sliderTextura = new Slider();
            sliderJugosidad = new Slider();
            sliderAspecto = new Slider();
            sliderOriginalidad = new Slider();

            var secciones = new StackLayout { Margin = new Thickness(10, 0), Spacing = 20 };

            secciones.Children.Add(CrearSeccion(new Label { Text = "Sabor / Aroma" }, sliderSabor, "sliderSabor", "Calificacion.PunteoSabor"));

            var tituloTextura = new Label();
            tituloTextura.SetBinding(Label.TextProperty, "TextureName");
            secciones.Children.Add(CrearSeccion(tituloTextura, sliderTextura, "sliderTextura", "Calificacion.PunteoTextura"));

            secciones.Children.Add(CrearSeccion(new Label { Text = "Jugosidad" }, sliderJugosidad, "sliderJugosidad", "Calificacion.PunteoJugosidad"));

            var tituloAspecto = new Label();
            tituloAspecto.SetBinding(Label.TextProperty, "AspectName");
            secciones.Children.Add(CrearSeccion(tituloAspecto, sliderAspecto, "sliderAspecto", "Calificacion.PunteoAspecto"));

            secciones.Children.Add(CrearSeccion(new Label { Text = "Creatividad" }, sliderOriginalidad, "sliderOriginalidad", "Calificacion.PunteoOriginalidad"));

            principal.Children.Add(new ScrollView { Content = secciones });

            // Total ponderado
            var totalContenedor = new StackLayout
            {
                BackgroundColor = fondoSeccion,
                Margin = new Thickness(10, 10, 10, 0),
                Orientation = StackOrientation.Horizontal
            };

            totalContenedor.Children.Add(new Label
            {
                Text = "TOTAL PONDERADO",
                TextColor = naranja,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10)
            });

            Total = new Label
            {
                StyleId = "Total",
                Text = "0",
                TextColor = naranja,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(10)
            };
            Grid.SetColumn(Total, 1);
            totalContenedor.Children.Add(Total);
            principal.Children.Add(totalContenedor);

            var btnCalificar = new Button
            {
                Margin = new Thickness(20),
                Text = "CALIFICAR",
                BackgroundColor = Color.FromHex("#BF1E2E"),
                BorderRadius = 15,
                TextColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button))
            };
            btnCalificar.Clicked += Button_Clicked;
            principal.Children.Add(btnCalificar);

            var raiz = new Grid();
            raiz.Children.Add(principal);

            var fondoOcupado = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0.6,
                BackgroundColor = Color.Black
            };
            fondoOcupado.SetBinding(IsVisibleProperty, "IsBusy");
            raiz.Children.Add(fondoOcupado);

            var indicador = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Color = naranjaOscuro
            };
            indicador.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            raiz.Children.Add(indicador);

            Content = raiz;
        }

        private StackLayout CrearSeccion(Label titulo, Slider slider, string nombre, string rutaPunteo)
        {
            var grid = new Grid { Padding = new Thickness(10) };
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });

            // Reads `Resources` directly, so this only works after `InitializeComponent` has
            // filled the page dictionary.
            titulo.Style = (Style)Resources["lblTituloCalificacion"];
            Grid.SetColumnSpan(titulo, 2);
            grid.Children.Add(titulo);

            slider.StyleId = nombre;
            Grid.SetRow(slider, 1);
            slider.Style = (Style)Resources["sliderCalificacion"];
            slider.SetBinding(Slider.ValueProperty, rutaPunteo);
            slider.ValueChanged += Slider_ValueChanged;
            grid.Children.Add(slider);

            var punteo = new Label();
            Grid.SetColumn(punteo, 1);
            Grid.SetRow(punteo, 1);
            // Bound to the slider itself rather than the view model, so the number follows the
            // thumb as it moves.
            punteo.SetBinding(Label.TextProperty, new Binding("Value", converter: (IValueConverter)Resources["PuntuacionConverter"], source: slider));
            punteo.Style = (Style)Resources["lblPunteo"];
            grid.Children.Add(punteo);

            var seccion = new StackLayout { BackgroundColor = Color.FromHex("#1D1E1D") };
            seccion.Children.Add(grid);
            return seccion;
        }

        /// <summary>
        /// Looks in the page's own dictionary first, then falls back to the application's resources
        /// for shared keys such as `OpacityBox` or `lblHorario`.
        /// </summary>
        private object BuscarRecurso(string clave)
        {
            if (Resources != null && Resources.TryGetValue(clave, out object valor))
                return valor;

            return Application.Current.Resources[clave];
        }
    }
}
