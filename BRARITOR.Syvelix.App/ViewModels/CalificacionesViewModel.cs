/*
 * Loads and shows the ranking of teams for up to five products plus an overall ranking, filtered
 * by amateur or professional category. The constructor sets the first of six page flags, computes
 * layout sizes from the screen's pixel size and starts a load. LoadCalificacionesAsync counts the
 * teams to size the rankings, fetches the products and, for each product, asks the server for that
 * product's top list. It routes each result by product Id 1 to 5 into its own list, header name
 * and winner name, then fetches the general ranking and its winner. Every value the view binds to
 * is a property that raises PropertyChanged.
 */
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.Services;
using BRARITOR.Syvelix.App.Views;
using Microsoft.AppCenter.Crashes;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.ViewModels
{
    /// <summary>
    /// Holds fixed slots for product Ids 1 through 5. A product with any other Id is fetched but
    /// not shown.
    /// </summary>
    class CalificacionesViewModel : BaseViewModel
    {
        public DataService<Producto> DataStoreProd => new DataService<Producto>();
        public Command LoadItemsCommand { get; set; }
        /// <summary>
        /// Each access builds a new DataService, both here and for DataStoreProd.
        /// </summary>
        public DataService<Calificaciones> DataStoreCal { get => new DataService<Calificaciones>(); }
        /// <summary>
        /// The numeric value of this enum is sent as the type query parameter on both ranking
        /// requests.
        /// </summary>
        public CalificacionType calificacionType;

        /// <summary>
        /// These five lists hold the server's ranking rows for product Ids 1 to 5, in that order,
        /// and each is replaced as a whole on every load.
        /// </summary>
        public List<Calificaciones> _CalificacionProd1;
        public List<Calificaciones> _CalificacionProd2;
        public List<Calificaciones> _CalificacionProd3;
        public List<Calificaciones> _CalificacionProd4;
        public List<Calificaciones> _CalificacionProd5;
        /// <summary>
        /// This list holds the general ranking across all products, taken from the
        /// CalificacionEstatica/General request.
        /// </summary>
        public List<Calificaciones> _CalificacionAllProd;
        public List<Calificaciones> _CalificacionAllTemp;

        /// <summary>
        /// The product list from the latest load is kept here, and its order decides the order in
        /// which the per-product requests are made.
        /// </summary>
        public IEnumerable<Producto> productosC;

        /// <summary>
        /// The header text for each product slot is stored here as "PRODUCTO " followed by the
        /// product name in upper case.
        /// </summary>
        public string _producto1Nombre;
        public string _producto2Nombre;
        public string _producto3Nombre;
        public string _producto4Nombre;
        public string _producto5Nombre;

        /// <summary>
        /// The team name of the first qualifying row in each product's ranking goes here, or an
        /// empty string when no row qualifies.
        /// </summary>
        public string _producto1EquipoGanador;
        public string _producto2EquipoGanador;
        public string _producto3EquipoGanador;
        public string _producto4EquipoGanador;
        public string _producto5EquipoGanador;

        /// <summary>
        /// The overall winner is chosen from the general ranking by the same Posicion &gt;= 0 rule
        /// used for each product.
        /// </summary>
        public string _EquipoGanador;

        public string _iconG;
        public string _iconP1;
        public string _iconP2;
        public string _iconP3;
        public string _iconP4;
        public string _iconP5;

        /// <summary>
        /// These six flags control which page of the results view is visible. The constructor turns
        /// on only the first one.
        /// </summary>
        public bool _page1;
        public bool _page2;
        public bool _page3;
        public bool _page4;
        public bool _page5;
        public bool _page6;

        /// <summary>
        /// These values are screen sizes in pixels. widthP is 40% of widthT, and height1 and
        /// height2 are 40% and 60% of heightT.
        /// </summary>
        public int _widthT;
        public int _widthP;
        public int _heightT;
        public int _height1;
        public int _height2;

        /// <summary>
        /// The explicit values 1 and 2 must match what the server expects for the type parameter.
        /// </summary>
        public enum CalificacionType
        {
            Amateur = 1,
            Profesional = 2,
        }

        /// <summary>
        /// The page flags are set through these setters so that a view bound to them updates when
        /// the visible page changes.
        /// </summary>
        public bool page1
        {
            get
            {
                return _page1;
            }
            set
            {
                _page1 = value;
                OnPropertyChanged("page1");
            }
        }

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

        public bool page3
        {
            get
            {
                return _page3;
            }
            set
            {
                _page3 = value;
                OnPropertyChanged("page3");
            }
        }

        public bool page4
        {
            get
            {
                return _page4;
            }
            set
            {
                _page4 = value;
                OnPropertyChanged("page4");
            }
        }

        public bool page5
        {
            get
            {
                return _page5;
            }
            set
            {
                _page5 = value;
                OnPropertyChanged("page5");
            }
        }

        public bool page6
        {
            get
            {
                return _page6;
            }
            set
            {
                _page6 = value;
                OnPropertyChanged("page6");
            }
        }

        public string iconG
        {
            get
            {
                return _iconG;
            }
            set
            {
                _iconG = value;
                OnPropertyChanged("iconG");
            }
        }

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

        public string iconP2
        {
            get
            {
                return _iconP2;
            }
            set
            {
                _iconP2 = value;
                OnPropertyChanged("iconP2");
            }
        }

        public string iconP3
        {
            get
            {
                return _iconP3;
            }
            set
            {
                _iconP3 = value;
                OnPropertyChanged("iconP3");
            }
        }

        public string iconP4
        {
            get
            {
                return _iconP4;
            }
            set
            {
                _iconP4 = value;
                OnPropertyChanged("iconP4");
            }
        }

        public string iconP5
        {
            get
            {
                return _iconP5;
            }
            set
            {
                _iconP5 = value;
                OnPropertyChanged("iconP5");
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

        public string producto2Nombre
        {
            get
            {
                return _producto2Nombre;
            }
            set
            {
                _producto2Nombre = value;
                OnPropertyChanged("producto2Nombre");
            }
        }

        public string producto3Nombre
        {
            get
            {
                return _producto3Nombre;
            }
            set
            {
                _producto3Nombre = value;
                OnPropertyChanged("producto3Nombre");
            }
        }

        public string producto4Nombre
        {
            get
            {
                return _producto4Nombre;
            }
            set
            {
                _producto4Nombre = value;
                OnPropertyChanged("producto4Nombre");
            }
        }

        public string producto5Nombre
        {
            get
            {
                return _producto5Nombre;
            }
            set
            {
                _producto5Nombre = value;
                OnPropertyChanged("producto5Nombre");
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

        public string producto2EquipoGanador
        {
            get
            {
                return _producto2EquipoGanador;
            }
            set
            {
                _producto2EquipoGanador = value;
                OnPropertyChanged("producto2EquipoGanador");
            }
        }

        public string producto3EquipoGanador
        {
            get
            {
                return _producto3EquipoGanador;
            }
            set
            {
                _producto3EquipoGanador = value;
                OnPropertyChanged("producto3EquipoGanador");
            }
        }

        public string producto4EquipoGanador
        {
            get
            {
                return _producto4EquipoGanador;
            }
            set
            {
                _producto4EquipoGanador = value;
                OnPropertyChanged("producto4EquipoGanador");
            }
        }

        public string producto5EquipoGanador
        {
            get
            {
                return _producto5EquipoGanador;
            }
            set
            {
                _producto5EquipoGanador = value;
                OnPropertyChanged("producto5EquipoGanador");
            }
        }

        public string EquipoGanador
        {
            get
            {
                return _EquipoGanador;
            }
            set
            {
                _EquipoGanador = value;
                OnPropertyChanged("EquipoGanador");
            }
        }


        /// <summary>
        /// The setter replaces the whole list and raises PropertyChanged, which is what refreshes
        /// the bound view, because items are never added to the existing list.
        /// </summary>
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
        public List<Calificaciones> CalificacionProd2
        {
            get
            {
                return _CalificacionProd2;
            }
            set
            {
                _CalificacionProd2 = value;
                OnPropertyChanged("CalificacionProd2");
            }
        }

        public List<Calificaciones> CalificacionProd3
        {
            get
            {
                return _CalificacionProd3;
            }
            set
            {
                _CalificacionProd3 = value;
                OnPropertyChanged("CalificacionProd3");
            }
        }

        public List<Calificaciones> CalificacionProd4
        {
            get
            {
                return _CalificacionProd4;
            }
            set
            {
                _CalificacionProd4 = value;
                OnPropertyChanged("CalificacionProd4");
            }
        }

        public List<Calificaciones> CalificacionProd5
        {
            get
            {
                return _CalificacionProd5;
            }
            set
            {
                _CalificacionProd5 = value;
                OnPropertyChanged("CalificacionProd5");
            }
        }

        /// <summary>
        /// This list is replaced with the general ranking at the end of a successful load.
        /// </summary>
        public List<Calificaciones> CalificacionAllProd
        {
            get
            {
                return _CalificacionAllProd;
            }
            set
            {
                _CalificacionAllProd = value;
                OnPropertyChanged("CalificacionAllProd");
            }
        }

        public List<Calificaciones> CalificacionAllTemp
        {
            get
            {
                return _CalificacionAllTemp;
            }
            set
            {
                _CalificacionAllTemp = value;
                OnPropertyChanged("CalificacionAllTemp");
            }
        }

        /// <summary>
        /// These size properties are filled once by getHeightSize in the constructor and are not
        /// recomputed on rotation or reload.
        /// </summary>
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

        /// <summary>
        /// The category chosen here stays fixed for the life of the view model and is used by every
        /// load.
        /// </summary>
        public CalificacionesViewModel(CalificacionType calificacionType)
        {
            this.calificacionType = calificacionType;
            page1 = true;
            page2 = false;
            page3 = false;
            page4 = false;
            page5 = false;
            page6 = false;
            // Sizes are computed before any data loads, so layout bindings have values from the
            // first render.
            getHeightSize();
            // Empty lists are assigned first so bindings never see null while the first load is
            // running or if it fails.
            CalificacionProd1 = new List<Calificaciones>();
            CalificacionProd2 = new List<Calificaciones>();
            CalificacionProd3 = new List<Calificaciones>();
            CalificacionProd4 = new List<Calificaciones>();
            CalificacionProd5 = new List<Calificaciones>();
            CalificacionAllProd = new List<Calificaciones>(); 
            // The first load is started without being awaited. While it runs, IsBusy is true, so a
            // LoadItemsCommand fired in that window returns at once.
            LoadCalificacionesAsync();
            LoadItemsCommand = new Command(async () => await LoadCalificacionesAsync());
        }

        /// <summary>
        /// Each size is derived only when the measured dimension is positive. Otherwise the derived
        /// field keeps its default of 0.
        /// </summary>
        private void getHeightSize()
        {
            // The pixel dimensions are converted through their string form to whole integers.
            widthT = Convert.ToInt32(Device.Info.PixelScreenSize.Width.ToString());
            heightT = Convert.ToInt32(Device.Info.PixelScreenSize.Height.ToString());

            if (widthT > 0)
            {
                // Convert.ToInt32 rounds to the nearest integer. A 1080-pixel width gives widthP =
                // 432.
                widthP = Convert.ToInt32(widthT * 0.40);
            }

            if (heightT > 0)
            {
                // A 1920-pixel height gives height1 = 768 and height2 = 1152.
                height1 = Convert.ToInt32(heightT * 0.40);
            }

            if (heightT > 0)
            {
                height2 = Convert.ToInt32(heightT * 0.60);
            }
        }

        /// <summary>
        /// The IsBusy check makes this a single-flight load, so a pull-to-refresh during a running
        /// load is ignored.
        /// </summary>
        public async Task LoadCalificacionesAsync()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Only the number of teams is used from this request. It sets how many rows each
                // ranking asks for.
                var equipos = await DataStoreCal.GetItemsAsync("Equipo");

                // If the teams request returns null, cantE stays 0 and topN=0 is sent on every
                // ranking request.
                var cantE = 0;
                if (equipos != null)
                    cantE = equipos.Count();


                // The products are fetched once per load, and each one triggers its own ranking
                // request in sequence inside the loop.
                productosC = await DataStoreProd.GetItemsAsync("Producto");
                foreach (var item in productosC) //cicla productos
                {

                    // As an example, with 8 teams, product Id 3 and the professional type, the
                    // query is topN=8&productoId=3&type=2.
                    var calificacionProds = await DataStoreCal.GetItemsByParametersAsync("CalificacionEstatica/Product", $"topN={cantE}&productoId={item.Id}&type={(int)calificacionType}");

                    // The first row with a non-negative Posicion, in the order the server returns,
                    // is taken as the winner.
                    var winner = calificacionProds.Where(w => w.Posicion >= 0).FirstOrDefault();

                    // Each product's results are routed by Id to that product's slot. Ids outside
                    // 1 to 5 are skipped.
                    switch (item.Id)
                    {
                        case 1:
                            {
                                // ToUpper is called on the product name, so a null Nombre throws
                                // here and ends the load in the catch block.
                                producto1Nombre = "PRODUCTO " + item.Nombre.ToUpper();
                                // The ranking is copied into a new List so the setter raises
                                // PropertyChanged with a fresh instance.
                                CalificacionProd1 = calificacionProds.ToList();
                                producto1EquipoGanador = winner != null ? winner.NombreEquipo : "";
                                break;
                            };

                        case 2:
                            {
                                producto2Nombre = "PRODUCTO " + item.Nombre.ToUpper();
                                CalificacionProd2 = calificacionProds.ToList();
                                producto2EquipoGanador = winner != null ? winner.NombreEquipo : "";
                                break;
                            };
                        case 3:
                            {
                                producto3Nombre = "PRODUCTO " + item.Nombre.ToUpper();
                                CalificacionProd3 = calificacionProds.ToList();
                                producto3EquipoGanador = winner != null ? winner.NombreEquipo : "";
                                break;
                            };
                        case 4:
                            {
                                producto4Nombre = "PRODUCTO " + item.Nombre.ToUpper();
                                CalificacionProd4 = calificacionProds.ToList();
                                producto4EquipoGanador = winner != null ? winner.NombreEquipo : "";
                                break;
                            };
                        case 5:
                            {
                                producto5Nombre = "PRODUCTO " + item.Nombre.ToUpper();
                                CalificacionProd5 = calificacionProds.ToList();
                                producto5EquipoGanador = winner != null ? winner.NombreEquipo : "";
                                break;
                            };
                    }
                }

                // The overall ranking uses the same topN and type as the per-product requests, but
                // has no product filter.
                var calificacionesGeneral = await DataStoreCal.GetItemsByParametersAsync("CalificacionEstatica/General", $"topN={cantE}&type={(int)calificacionType}");

                CalificacionAllProd = calificacionesGeneral.ToList();

                // When no row has a non-negative Posicion, EquipoGanador becomes an empty string
                // instead of null.
                var winnerAll = CalificacionAllProd.Where(w => w.Posicion >= 0).FirstOrDefault();
                EquipoGanador = winnerAll != null ? winnerAll.NombreEquipo : "";
            }
            catch (Exception ex)
            {
                // Any exception in the load, including a parsing or null error and not only a
                // network failure, shows this connection message.
                await Application.Current.MainPage.DisplayAlert("Importante", "No ha sido posible comunicarse con el servidor, por favor verifique su conexión a internet.", "Entendido");
            }
            finally
            {
                // Any failure stops the load, is reported, keeps whatever lists were already set,
                // and still clears IsBusy so the load can run again.
                IsBusy = false;
            }
        }
    }
}
