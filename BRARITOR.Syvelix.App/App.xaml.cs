/*
 * Decides the first screen at startup and keeps a shared flag and icon name that show whether
 * locally stored ratings still await synchronization. The constructor opens the local Realm
 * database and treats the first stored user as signed in when its id is positive or its name is
 * "Admin". For that user it counts unsynchronized ratings and opens MainPage; otherwise it shows
 * Inicial inside a navigation page. OnStart starts a repeating timer that recounts the pending
 * ratings, and the lifecycle handlers pause and resume a shared stopwatch that gates those
 * recounts.
 */
using System;
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Realms;
using Realms.Exceptions;
using System.Diagnostics;

namespace BRARITOR.Syvelix.App
{
    public partial class App : Xamarin.Forms.Application
    {
        public static string apiUrl = "http://api.example:8081/api/";
        public static Usuario User = new Usuario();
        /// <summary>
        /// Serves both as the timer interval and as the number of seconds of foreground time a
        /// recount needs.
        /// </summary>
        private const int defaultTimespan = 30;
        /// <summary>
        /// Shared by the timer callback and the lifecycle handlers; OnSleep zeroes and stops it, so
        /// the timer callback does nothing while the app is in the background.
        /// </summary>
        private static Stopwatch stopWatch = new Stopwatch();

        /// <summary>
        /// Set by the constructor and by every timer recount; IconoSincronizacion always follows
        /// it.
        /// </summary>
        public static bool SincronizacionPendiente = false;
        public static string IconoSincronizacion;
        public App()
        {
            IconoSincronizacion = "sync.png";
            InitializeComponent();
            Realm database;
            try
            {
                database = Realm.GetInstance();
            }
            catch (RealmMigrationNeededException)
            {
                // A schema change with no migration deletes the whole local file, so stored users
                // and unsynchronized ratings are lost and the app falls back to the Inicial page.
                Realm.DeleteRealm(Realm.DefaultConfiguration);
                database = Realm.GetInstance();
            }

            var user = database.All<Usuario>().ToList().FirstOrDefault();
            if (user != null)
            {
                if (user.id > 0 || user.nombre == "Admin")
                {
                    User = user;
                    int count = 0;

                    if (user.calificaStand)
                    {
                        // Stand raters are counted in CalificacionStand and others in
                        // CalificacionEstatica; an empty table yields 0, otherwise the result is
                        // the number of records with Sincronizado false.
                        count = database.All<CalificacionStand>().ToList().Count > 0 ? database.All<CalificacionStand>().Where(p => p.Sincronizado == false).ToList().Count : 0;
                    }
                    else
                    {
                        count = database.All<CalificacionEstatica>().ToList().Count > 0 ? database.All<CalificacionEstatica>().Where(p => p.Sincronizado == false).ToList().Count : 0;
                    }
                    SincronizacionPendiente = count > 0;
                    IconoSincronizacion = SincronizacionPendiente ? "nsync.png" : "sync.png";
                    MainPage = new MainPage();
                }
                else
                {
                    MainPage = new NavigationPage(new Inicial())
                    {
                        BarTextColor = Xamarin.Forms.Color.White
                    };
                }

            }
            else
            {
                MainPage = new NavigationPage(new Inicial())
                {
                    BarTextColor = Xamarin.Forms.Color.White
                };
            }
        }

        protected override void OnStart()
        {
            // Handle when your app starts
            AppCenter.Start("ios=IOS_APP_SECRET;" +
                "android=ANDROID_APP_SECRET",
                typeof(Analytics), typeof(Crashes));

            if (!stopWatch.IsRunning)
            {
                stopWatch.Start();
            }


            // The callback always returns true, so it keeps firing every 30 seconds for as long as
            // the app runs.
            Device.StartTimer(new TimeSpan(0, 0, 0, defaultTimespan), () =>
            {
                if (stopWatch.IsRunning)
                {
                    // The whole time elapsed counts, so 65 s passes as well as 30 s.
                    if (stopWatch.Elapsed.TotalSeconds >= defaultTimespan)
                    {
                        // Each recount opens a fresh Realm instance, which the using declaration
                        // disposes at the end of this block.
                        if (User != null)
                        {
                            using Realm database = Realm.GetInstance();
                            if (!User.calificaStand)
                            {
                                int count = database.All<CalificacionEstatica>().ToList().Count > 0 ? database.All<CalificacionEstatica>().Where(p => p.Sincronizado == false).ToList().Count : 0;
                                SincronizacionPendiente = count > 0;
                            }else
                            {
                                int count = database.All<CalificacionStand>().ToList().Count > 0 ? database.All<CalificacionStand>().Where(p => p.Sincronizado == false).ToList().Count : 0;
                                SincronizacionPendiente = count > 0;
                            }
                            IconoSincronizacion = SincronizacionPendiente ? "nsync.png" : "sync.png";
                            stopWatch.Restart(); //reiniciamos el contador nuevamente
                        }
                    }
                }
                return true; // True = Repeat again, False = Stop the timer
            });
        }

        protected override void OnSleep()
        {
            stopWatch.Reset();
        }

        protected override void OnResume()
        {
            // Because OnSleep reset the stopwatch, it counts from zero here, so the first recount
            // after resuming waits for 30 seconds of foreground time.
            stopWatch.Start();
        }
    }
}
