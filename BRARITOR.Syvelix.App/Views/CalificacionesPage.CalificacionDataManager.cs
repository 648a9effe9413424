/*
 * Builds, in code, the row layout for a ratings list, where each row binds a position, a team name
 * and a score to the item's Posicion, NombreEquipo and PunteoGeneral properties. The constructor
 * loads the XAML, gets a ratings data service from the DependencyService, then builds the row from
 * styles and a converter in the page's resources.
 */
using BRARITOR.Syvelix.App.Framework.Common;
using BRARITOR.Syvelix.App.Framework.Common.Contracts;
using BRARITOR.Syvelix.App.Framework.Common.DTOs;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARITOR.Syvelix.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalificacionesPage : ContentPage
    {
        #region Variables 
        ICalificacionDataManager calificacionDataManagers;
        private bool loadCompleteCalificaciones = false;
        private string sPrimeraPos = "";
        #endregion

        #region Constructor
        public CalificacionesPage()
        {
            InitializeComponent();
            calificacionDataManagers = DependencyService.Get<ICalificacionDataManager>();
            // This must run after InitializeComponent, since it reads styles and the score
            // converter from Resources, which the XAML fills.
            LoadDataTemplate();
        }
        #endregion
        #region Eventos 
        private object LoadDataTemplate()
		{
			var lblPosicion = new Label{Style = (Style)Resources["lblCalPosicion"]};
			lblPosicion.SetBinding(Label.TextProperty,"Posicion");

			var lblNombre = new Label{Style = (Style)Resources["lblCalNombre"]};
			lblNombre.SetBinding(Label.TextProperty,"NombreEquipo");
			Grid.SetColumn(lblNombre,1);

			// This box is listed before lblPunteo in Children, so the score label draws on top of
			// it in the same column.
			var boxPunteo = new BoxView{BackgroundColor = Color.FromHex("#CC7000")};
			Grid.SetColumn(boxPunteo,2);

			var lblPunteo = new Label{Style = (Style)Resources["lblCalPunteo"]};
			lblPunteo.SetBinding(Label.TextProperty,new Binding {Path="PunteoGeneral",Converter=(IValueConverter)Resources["PuntuacionConverter"]});
			Grid.SetColumn(lblPunteo,2);

			// The name column defaults to 1 star against the score's 0.35 star: a 400-wide row
			// leaves 360 after the fixed 40, giving about 267 to the name and 93 to the score.
			return new ViewCell
			{
				View = new Grid
				{
					Margin = new Thickness(0, 0, 0, 10),
					BackgroundColor = Color.FromHex("#1A1A1A"),
					HeightRequest = 50,
					ColumnDefinitions =
					{
						new ColumnDefinition{Width = new GridLength(40)},//0 Posición
						new ColumnDefinition(),//1 Nombre
						new ColumnDefinition{Width = new GridLength(0.35,GridUnitType.Star)}//2 Puntuacion
					},
					Children =
					{
						new BoxView{BackgroundColor = Color.FromHex("#993333")},
						lblPosicion,
						lblNombre,
                        boxPunteo,
                        lblPunteo
                    }
				}
			};
		}
        #endregion
    }
}
