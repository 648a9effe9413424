/*
 * Each time a non-null binding context arrives, the ListCalificacion rows get a rebuilt template:
 * a dark grid 50 units high with a fixed position column, a name column and a score column. Labels
 * bind to each item's Posicion, NombreEquipo and PunteoGeneral, using styles and a converter from
 * the application resources.
 */
using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.Views
{
	public partial class CalificacionesProfessionalPage : ContentPage
    {
        public CalificacionesProfessionalPage()
        {
            InitializeComponent();
        }
        
        protected override void OnBindingContextChanged ()
        {
            base.OnBindingContextChanged ();
            // A null context keeps the current template.
            if(this.BindingContext == null)
                return;

            ListCalificacion.ItemTemplate = new DataTemplate (() => {
				var grid = new Grid { BackgroundColor = Color.FromHex ("#1A1A1A"), Margin = new Thickness(0,0,0,10) };
				grid.HeightRequest = 50;
				// The string "40" parses to an absolute width of 40 units.
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter ().ConvertFromInvariantString ("40")});
				grid.ColumnDefinitions.Add (new ColumnDefinition ());
				// The middle column defaults to 1*, so after the 40-unit column the name gets
				// 1/1.35 (about 74%) of the rest and the score gets about 26%.
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter ().ConvertFromInvariantString ("0.35*")});
				// With no column set, this box fills column 0; it is added before the position
				// label, so the label draws on top of it.
				grid.Children.Add (new BoxView { BackgroundColor = Color.FromHex ("#993333") });
				var lblPosicion = new Label { Style = (Style)Application.Current.Resources ["lblCalPosicion"] };
				lblPosicion.SetBinding (Label.TextProperty, new Binding ("Posicion"));
				grid.Children.Add (lblPosicion);
				var lblNombre = new Label { Style = (Style)Application.Current.Resources ["lblCalNombre"] };
				lblNombre.SetBinding (Label.TextProperty, new Binding ("NombreEquipo"));
				Grid.SetColumn (lblNombre, 1);
				grid.Children.Add (lblNombre);
				var boxPunteo = new BoxView { BackgroundColor = Color.FromHex ("#CC7000") };
				Grid.SetColumn (boxPunteo, 2);
				grid.Children.Add (boxPunteo);
				var lblPunteo = new Label { Style = (Style)Application.Current.Resources ["lblCalPunteo"] };
				lblPunteo.SetBinding (Label.TextProperty, new Binding ("PunteoGeneral", converter:(IValueConverter)Application.Current.Resources["PuntuacionConverter"]));
				Grid.SetColumn (lblPunteo, 2);
				grid.Children.Add (lblPunteo);
				return new ViewCell {
					View = grid,
				};
            });
		}
	}
}
