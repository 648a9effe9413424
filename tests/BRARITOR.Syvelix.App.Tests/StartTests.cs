/*
 * These tests start the app with no server and check where it lands, based on the user stored
 * before Start. With no user it goes to the splash and then the video page. A judge lands on the
 * agenda, a stand judge on the stands, and the admin on the results. A user with id 0 who is not
 * the admin goes back to the splash. The tests also cover a store file that cannot be read, the
 * login fields, the menu, and logging out.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.App.ViewModels;
using Xunit;

namespace BRARITOR.Syvelix.App.Tests
{
    // The jobs that need no server: the start with and without a stored user, signing in, the menu.
    public class StartTests
    {
        [Fact]
        public void WithNoStoredUserTheSplashLeadsToTheVideoPageAndThenToLogin()
        {
            using var run = new AppRun().Start();

            Assert.Matches(@"-> splash \(Inicial\)\s+-> Video \(VideoPage\)", run.Output);
            Assert.Contains("== login (Login) ==", run.Do("tap Iniciar sesión"));
        }

        [Fact]
        public void AStoreThatNoLongerReadsIsWipedAndTheAppStartsAfresh()
        {
            using var run = new AppRun();
            // The store file in the run's Home is overwritten with content the store cannot read,
            // before the app starts.
            File.WriteAllText(Path.Combine(run.Home, "default.realm"), "{ \"a store of another version\": 1 }");

            run.Start();

            Assert.Contains("== Video (VideoPage) ==", run.Output);
            // The unreadable file is deleted, and the app starts as if no user were stored.
            Assert.False(File.Exists(Path.Combine(run.Home, "default.realm")));
        }

        [Fact]
        public void AStoredJudgeStartsOnTheAgendaWithTheAgendaMenu()
        {
            using var run = new AppRun().Stored(new Usuario { id = 5, nombre = "Ana", apellidos = "López", grupoJuezId = 1 }).Start();

            Assert.Contains("== Agendas de calificación (AgendasPage) ==", run.Output);
            Assert.Contains("[Toolbar sync.png]", run.Output);
            var menu = run.Do("menu");
            // The menu shows the user's first name and last name, then the judge's three entries.
            Assert.Contains("Ana López\n- [agenda.png] Agenda [flecha.png]\n- [infoIcon.png] Acerca de [flecha.png]\n- [power.png] Cerrar sesión [flecha.png]\n", menu);
        }

        [Fact]
        public void AStoredStandJudgeStartsOnTheStandsWithTheStandMenu()
        {
            // calificaStand true sends the start to the stand page instead of the agenda.
            using var run = new AppRun().Stored(new Usuario { id = 7, nombre = "Luis", calificaStand = true }).Start();

            Assert.Contains("== Seleccione un equipo (StandPage) ==", run.Output);
            Assert.Contains("- [stand.png] Calificar Stand [flecha.png]\n- [infoIcon.png] Acerca de", run.Do("menu"));
        }

        [Fact]
        public void AStoredUserWithIdZeroThatIsNotAdminGoesBackToTheStartScreen()
        {
            // This user also has id 0 and differs from the admin test below only in nombre.
            using var run = new AppRun().Stored(new Usuario { id = 0, nombre = "Invitado" }).Start();

            Assert.Contains("-> splash (Inicial)", run.Output);
            Assert.Contains("== Video (VideoPage) ==", run.Output);
        }

        [Fact]
        public void TheStoredAdminStartsOnTheResultsWithTheResultsAndEventMenu()
        {
            using var run = new AppRun().Stored(new Usuario { id = 0, nombre = "Admin" }).Start();

            Assert.Contains("(CalificacionesPage) ==", run.Output);
            var menu = run.Do("menu");
            Assert.Contains("- [estrellaRellena.png] Resultados Ameteur [flecha.png]\n- [estrellaRellena.png] Resultados Profesional [flecha.png]\n", menu);
            Assert.Contains("- [estrellaRellena.png] Resultados Ron [flecha.png]\n- [event_icon.png] Evento [flecha.png]\n- [infoIcon.png] Acerca de", menu);
        }

        [Fact]
        public void SigningInWithBothFieldsEmptyAsksForTheCredentials()
        {
            using var run = new AppRun().Start();
            run.Do("tap Iniciar sesión");

            var shown = run.Do("tap Ingresar");

            Assert.Contains("ALERT Importante | Es necesario ingresar tus credenciales de acceso. -> Entendido", shown);
            Assert.Contains("== login (Login) ==", shown);
        }

        [Fact]
        public void ThePasswordFieldPutsInTheMaskDashAndCutsLongerText()
        {
            using var run = new AppRun().Start();
            run.Do("tap Iniciar sesión");

            // Ten digits become 1234-5678, so a dash goes after the fourth digit and anything past
            // eight digits is dropped.
            Assert.Contains("[Entry Contraseña: 1234-5678]", run.Do("type Contraseña 1234567890"));
        }

        [Fact]
        public void TheBuiltInAdminCredentialsStoreTheAdminAndShowTheMainPage()
        {
            using var run = new AppRun().Start();
            run.Do("tap Iniciar sesión");
            // The page being shown carries the login view model as its binding context, which lets
            // the test set fields directly.
            var login = (LoginViewModel)run.Session.Shown.BindingContext;
            login.UserName = "MiroRex";
            // Set behind the password field, whose mask would reshape the literal.
            typeof(LoginViewModel).GetField("_Password", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(login, "<admin-password>");

            var shown = run.Do("tap Ingresar");

            Assert.Contains("(CalificacionesPage) ==", shown);
            // The built-in credentials store a user named Admin, and the results page opens.
            Assert.Equal("Admin", AppRun.Store.All<Usuario>().Single().nombre);
        }

        [Fact]
        public void TheAboutPageOpensFromTheMenu()
        {
            using var run = new AppRun().Stored(new Usuario { id = 5, nombre = "Ana", grupoJuezId = 1 }).Start();

            var shown = run.Do("menu Acerca de");

            Assert.Contains("== Acerca de (AboutPage) ==", shown);
            Assert.Contains("[Button VER SITIO WEB]", shown);
        }

        [Fact]
        public void LoggingOutClearsTheUserAndTheStoreAndShowsTheVideoPage()
        {
            // A product is seeded as well, to show that logging out clears more than the user.
            using var run = new AppRun().Stored(new Usuario { id = 5, nombre = "Ana", grupoJuezId = 1 }, new Producto { Id = 1, Nombre = "Pollo" }).Start();

            var shown = run.Do("menu Cerrar sesión");

            Assert.Contains("== Video (VideoPage) ==", shown);
            // App.User is cleared, and so is the store.
            Assert.Null(App.User);
            Assert.Empty(AppRun.Store.All<Usuario>());
            Assert.Empty(AppRun.Store.All<Producto>());
        }
    }
}
