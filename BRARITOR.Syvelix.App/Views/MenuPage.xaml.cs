/*
 * Builds the side-menu entries from the current user's state and sends each selection to the root
 * page's navigation. The constructor sets the view model as binding context, fills the list, binds
 * it, preselects the first entry and then subscribes to selection changes. Navigation turns the
 * selected entry's menu type into an int id for the main page.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.Views;
using BRARITOR.Syvelix.App.ViewModels;

namespace BRARITOR.Syvelix.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        List<HomeMenuItem> menuItems;
        MenuPageViewModel viewModel;

        /// <summary>
        /// Reads the application's main page on every access; it is null when that page isn't a
        /// MainPage.
        /// </summary>
        MainPage RootPage { get => Application.Current.MainPage as MainPage; }

        public MenuPage()
        {
            InitializeComponent();

            BindingContext = viewModel = new MenuPageViewModel();

            menuItems = new List<HomeMenuItem>();
            // A user counts as logged in only when present with a positive id; anyone else gets
            // the results and event entries.
            if (App.User != null && App.User.id > 0)
            {
                // The flag picks exactly one of Stand or Agenda, never both.
                if (App.User.calificaStand)
                {
                    menuItems.Add(new HomeMenuItem
                    {
                        Id = MenuItemType.Stand,

                        Title = "Calificar Stand",
                        Icon = "stand.png"
                    });
                }
                else
                {
                    menuItems.Add(new HomeMenuItem
                    {
                        Id = MenuItemType.Agenda,

                        Title = "Agenda",
                        Icon = "agenda.png"
                    });
                }
            }
            else
            {
                menuItems.Add(new HomeMenuItem
                {
                    Id = MenuItemType.Result,

                    Title = "Resultados Ameteur",
                    Icon = "estrellaRellena.png"
                });
                menuItems.Add(new HomeMenuItem
                {
                    Id = MenuItemType.ResultPro,

                    Title = "Resultados Profesional",
                    Icon = "estrellaRellena.png"
                });
                menuItems.Add(new HomeMenuItem
                {
                    Id = MenuItemType.ResultRon,

                    Title = "Resultados Ron",
                    Icon = "estrellaRellena.png"
                });

                menuItems.Add(new HomeMenuItem
                {
                    Id = MenuItemType.Event,

                    Title = "Evento",
                    Icon = "event_icon.png"
                });
            }



            // About and Logout are appended in every case, so the list is never empty and index 0
            // below always exists.
            menuItems.AddRange(new List<HomeMenuItem>
                {

                    new HomeMenuItem {Id = MenuItemType.About,   Title="Acerca de", Icon ="infoIcon.png" },
                    new HomeMenuItem {Id = MenuItemType.Logout,   Title="Cerrar sesión", Icon ="power.png" }
                });




            ListViewMenu.ItemsSource = menuItems;

            // This is set before the lambda is attached, so the lambda doesn't react to this
            // initial selection.
            ListViewMenu.SelectedItem = menuItems[0];
            ListViewMenu.ItemSelected += async (sender, e) =>
            {
                // A cleared selection arrives as null and must not navigate.
                if (e.SelectedItem == null)
                {
                    return;
                }

                var id = (int)((HomeMenuItem)e.SelectedItem).Id;
                await RootPage.NavigateFromMenu(id);
            };
        }
        /// <summary>
        /// Does the same lookup and navigation as the lambda above.
        /// </summary>
        async void ListViewMenu_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }

            var id = (int)((HomeMenuItem)e.SelectedItem).Id;
            await RootPage.NavigateFromMenu(id);
        }
    }
}
