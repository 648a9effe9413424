/*
 * Loads static score rankings from the server and keeps only one product's results in the bound
 * properties. A load counts the teams, fetches every product, then asks product by product for the
 * top results up to that count. The product with id 12 sets the name, score list and winning team.
 * Screen-size fields are computed once in the constructor from the device's pixel size. IsBusy
 * makes a load started while another runs return at once.
 */
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.ViewModels
{
    class CalificacionesRonViewModel : BaseViewModel
    {
        public DataService<Producto> DataStoreProd => new DataService<Producto>();
        public Command LoadItemsCommand { get; set; }
        public DataService<Calificaciones> DataStoreCal => new DataService<Calificaciones>();
        public List<Calificaciones> _CalificacionProd1;
        public List<Calificaciones> _CalificacionAllProd;
        public List<Calificaciones> _CalificacionAllTemp;
        public IEnumerable<Producto> productosC;
        public string _producto1Nombre;
        public string _producto1EquipoGanador;
        public bool _page2;
        /// <summary>
        /// This setter and the others below raise the notification on every set, even for an equal
        /// value, unlike SetProperty.
        /// </summary>
        public bool page2
        {
            get
            {
                return _page2;
            }
            set
            {
                _page2 = value;
                OnPropertyChanged("page2");
            }
        }
        public string _iconP1;
        public string iconP1
        {
            get
            {
                return _iconP1;
            }
            set
            {
                _iconP1 = value;
                OnPropertyChanged("iconP1");
            }
        }

        public string producto1Nombre
        {
            get
            {
                return _producto1Nombre;
            }
            set
            {
                _producto1Nombre = value;
                OnPropertyChanged("producto1Nombre");
            }
        }
        public string producto1EquipoGanador
        {
            get
            {
                return _producto1EquipoGanador;
            }
            set
            {
                _producto1EquipoGanador = value;
                OnPropertyChanged("producto1EquipoGanador");
            }
        }
        public List<Calificaciones> CalificacionProd1
        {
            get
            {
                return _CalificacionProd1;
            }
            set
            {
                _CalificacionProd1 = value;
                OnPropertyChanged("CalificacionProd1");
            }
        }
        /// <summary>
        /// widthT and heightT hold the screen size in pixels; widthP, height1 and height2 are
        /// fractions of them set in getHeightSize.
        /// </summary>
        public int _widthT;
        public int widthT
        {
            get
            {
                return _widthT;
            }
            set
            {
                _widthT = value;
                OnPropertyChanged("widthT");
            }
        }
        public int _widthP;
        public int widthP
        {
            get
            {
                return _widthP;
            }
            set
            {
                _widthP = value;
                OnPropertyChanged("widthP");
            }
        }
        public int _heightT;
        public int heightT
        {
            get
            {
                return _heightT;
            }
            set
            {
                _heightT = value;
                OnPropertyChanged("heightT");
            }
        }
        public int _height1;
        public int height1
        {
            get
            {
                return _height1;
            }
            set
            {
                _height1 = value;
                OnPropertyChanged("height1");
            }
        }
        public int _height2;
        public int height2
        {
            get
            {
                return _height2;
            }
            set
            {
                _height2 = value;
                OnPropertyChanged("height2");
            }
        }
        public CalificacionesRonViewModel()
        {
            page2 = true;
            getHeightSize();
            CalificacionProd1 = new List<Calificaciones>();
            // The load starts without being awaited, so the constructor returns before any data
            // arrives and the properties fill in when the load finishes. LoadItemsCommand reruns
            // the same load.
            LoadCalificacionesAsync();
            LoadItemsCommand = new Command(async () => await LoadCalificacionesAsync());
        }

        /// <summary>
        /// Derives layout sizes: widthP is 40% of the width, height1 is 40% of the height and
        /// height2 is 60%. For example, 1080 by 1920 gives 432, 768 and 1152. A size of zero leaves
        /// the derived values at 0.
        /// </summary>
        private void getHeightSize()
        {
            widthT = Convert.ToInt32(Device.Info.PixelScreenSize.Width.ToString());
            heightT = Convert.ToInt32(Device.Info.PixelScreenSize.Height.ToString());
            if (widthT > 0)
            {
                widthP = Convert.ToInt32(widthT * 0.4);
            }
            if (heightT > 0)
            {
                height1 = Convert.ToInt32(heightT * 0.4);
            }
            if (heightT > 0)
            {
                height2 = Convert.ToInt32(heightT * 0.6);
            }
            
        }

        public async Task LoadCalificacionesAsync()
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                // The team count becomes topN below; if the service returns null, the request asks
                // for topN=0.
                var equipos = await DataStoreCal.GetItemsAsync("Equipo");
                var cantE = 0;
                if (equipos != null)
                {
                    cantE = equipos.Count();
                }
                productosC = await DataStoreProd.GetItemsAsync("Producto");
                foreach (var pro in productosC)
                {
                    // One request is made per product, each passing topN and type=0 as shown.
                    var calificaciones = await DataStoreCal.GetItemsByParametersAsync("CalificacionEstatica/Product", $"topN={cantE}&productoId={pro.Id}&type=0");
                    // The winner is the first entry, in server order, whose Posicion is 0 or
                    // above.
                    var ganador = calificaciones.Where(w => w.Posicion >= 0).FirstOrDefault();
                    // Results for other products are requested but not stored in any property.
                    if (pro.Id == 12)
                    {
                        producto1Nombre = "PRODUCTO " + pro.Nombre.ToUpper();
                        CalificacionProd1 = calificaciones.ToList();
                        // With no qualifying entry, the winner name is set to an empty string.
                        producto1EquipoGanador = ganador != null ? ganador.NombreEquipo : "";
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure shows the connection alert, and values set before the error stay in
                // place.
                await Application.Current.MainPage.DisplayAlert("Importante", "No ha sido posible comunicarse con el servidor, por favor verifique su conexión a internet.", "Entendido");
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
