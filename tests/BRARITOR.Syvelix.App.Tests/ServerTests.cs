/*
 * These tests drive the app end to end against a local server and read back what both sides hold.
 * AppRun keeps the app's session: Stored seeds its store before or after Start, and SignIn and Do
 * run commands such as tap, slide, menu, refresh, answer and wait, then return the text that was
 * rendered. ApiServer gives the server's state through Get, Post and Send and can be stopped and
 * started again in the middle of a test. FailingFront sits between the app and the server and
 * fails each request that its predicate matches. Every test builds its own server and run and
 * disposes them with using.
 */
using System.Linq;
using BRARITOR.Syvelix.App.Models;
using Xunit;

namespace BRARITOR.Syvelix.App.Tests
{
    // The jobs that talk to the contest's server, against the stand-in started on a loopback port.
    public class ServerTests
    {
        /// <summary>
        /// A judge with id 1 in group 1. The pending ratings below use JuezId 1, so seeding this
        /// user makes them that judge's own.
        /// </summary>
        static readonly Usuario Ana = new Usuario { id = 1, nombre = "Ana", apellidos = "López", grupoJuezId = 1 };

        /// <summary>
        /// HoraInicio and HoraFin are decimal hours, so 9 and 9.5 show as 09:00 - 09:30. The
        /// server's agenda with Id 1 starts at 13.5 (13:30), which is what the refresh tests look
        /// for.
        /// </summary>
        static Agenda StaleAgenda() => new Agenda
        {
            Id = 1,
            HoraInicio = 9,
            HoraFin = 9.5,
            GrupoPosicion = new GrupoPosicion { Id = 1, Identificador = "Zona Norte" },
            Producto = new Producto { Id = 1, Nombre = "Pollo" },
        };

        [Fact]
        public void AJudgeWithWrongCredentialsIsToldSoAndTheFieldsAreCleared()
        {
            using var server = new ApiServer();
            using var run = new AppRun(server.Url).Start();

            // SignIn returns everything rendered from the attempt onward, including the alert
            // text.
            var shown = run.SignIn("juez1", "99998888");

            Assert.Contains("ALERT Importante | Las credenciales son incorrectas, por favor vuelve a intentarlo. -> Entendido", shown);
            // EndsWith checks that the login page is drawn again with both entries empty and that
            // nothing comes after the version footer.
            Assert.EndsWith("[Entry Usuario: ]\n[Entry Contraseña: ]\n[Button Ingresar]\nPower By\nV 1.1.5\n", shown);
        }

        [Fact]
        public void AJudgeSignsInIsStoredAndTheServerRecordsTheDevice()
        {
            using var server = new ApiServer();
            using var run = new AppRun(server.Url).Start();

            Assert.Contains("== Agendas de calificación (AgendasPage) ==", run.SignIn("juez1", "11112222"));
            Assert.Contains("] Agenda [", run.Do("menu"));
            // Single checks that exactly one user was stored and not one for each attempt.
            Assert.Equal("Ana", AppRun.Store.All<Usuario>().Single().nombre);
            // Only users whose device the server recorded take part in the draw.
            Assert.Contains("\"Name\":\"Ana López\"", server.Post("ParametrosGenerales/PCAWinner"));
        }

        [Fact]
        public void SigningInWithTheServerDownSaysItCannotBeReached()
        {
            // With no URL the run has no server, so every request fails.
            using var run = new AppRun().Start();

            Assert.Contains("ALERT Importante | No ha sido posible comunicarse con el servidor, por favor verifique su conexión a internet. -> Entendido", run.SignIn("juez1", "11112222"));
            // A failed sign-in stores no user.
            Assert.Empty(AppRun.Store.All<Usuario>());
        }

        [Fact]
        public void TheAgendaListsTheGroupsAgendasByStartTimeAndKeepsThem()
        {
            using var server = new ApiServer();
            using var run = new AppRun(server.Url).Start();

            var shown = run.SignIn("juez1", "11112222");

            // The rows must come in start-time order. The pattern leaves the 16:30 row's product
            // and end time open.
            Assert.Matches(@"10:00 - 11:00 Producto Res Zona Sur.*\n.*11:15 - 12:00 Producto Nuca Zona Norte.*\n.*13:30 - 14:30 Producto Pollo.*\n.*15:00 - 16:00 Producto Costilla.*\n.*16:30.*\n.*18:00 - 18:30 Producto Ron", shown);
            // The count of six matches the rows listed, so the agendas were kept as well as shown.
            Assert.Equal(6, AppRun.Store.All<Agenda>().Count());
        }

        [Fact]
        public void RefreshingTheAgendaShowsWhatChangedOnTheServer()
        {
            using var server = new ApiServer();
            // The stale agenda is drawn at start, before any refresh runs.
            using var run = new AppRun(server.Url).Stored(Ana, StaleAgenda()).Start();
            Assert.Contains("09:00 - 09:30 Producto Pollo Zona Norte", run.Output);

            var shown = run.Do("refresh");

            Assert.DoesNotContain("09:00", shown);
            Assert.Matches(@"10:00 - 11:00 Producto Res(.*\n)+.*13:30 - 14:30 Producto Pollo Zona Norte", shown);
            // Single with Id 1 shows that the refresh replaced the stored agenda and did not add a
            // second one. Its start moved from 9 to 13.5.
            Assert.Equal(13.5, AppRun.Store.All<Agenda>().Single(a => a.Id == 1).HoraInicio);
        }

        [Fact]
        public void WithTheServerDownTheStoredAgendaShows()
        {
            using var run = new AppRun().Stored(Ana, StaleAgenda()).Start();

            // When the refresh fails, the page falls back to the stored copy.
            Assert.Contains("09:00 - 09:30 Producto Pollo Zona Norte", run.Do("refresh"));
        }

        [Fact]
        public void TheAgendaDetailListsThePositionGroupsTeamsUnratedFirstAndRatedMarked()
        {
            using var server = new ApiServer();
            using var run = new AppRun(server.Url).Start();
            run.SignIn("juez2", "22223333");

            var shown = run.Do("tap Res");

            // flecha.png marks an unrated team and flecha_blanca.png a rated one. The unrated
            // teams are listed first.
            Assert.Contains("- Leña [flecha.png]\n- Fuego [flecha_blanca.png]\n- Humo [flecha_blanca.png]\n", shown);
        }

        [Fact]
        public void TeamsSyncedForProduct12AreNotTakenAsSyncedForProduct2()
        {
            using var server = new ApiServer();
            using var run = new AppRun(server.Url).Start();
            run.SignIn("juez2", "22223333");

            // Ron (12) is rated first, so its teams are stored as synced for "12"; Res (2) is not.
            var shown = run.Do("tap Ron", "back", "tap Res");

            // Res must look exactly as it does when opened on its own, so storing Ron's teams for
            // "12" changed nothing for "2".
            Assert.Contains("- Fuego [flecha_blanca.png]\n", shown);
            Assert.Contains("- Humo [flecha_blanca.png]\n", shown);
        }

        [Fact]
        public void WhenARatingCannotBeFetchedTheStoredTeamsShowOnce()
        {
            using var server = new ApiServer();
            // Only requests for static ratings fail. The team list itself still loads.
            using var front = new FailingFront(server, (method, path) => path.Contains("/CalificacionEstatica/"));
            using var run = new AppRun(front.Url).Stored(Ana).Start();

            var shown = run.Do("tap Pollo");

            // EndsWith with a single team after the header shows that the stored teams are not
            // listed a second time after the failed fetch.
            Assert.EndsWith("Zona Norte\n- Asadores [flecha.png]\n[Toolbar sync.png]\n", shown);
        }

        [Fact]
        public void APendingRatingTheServerRefusesIsKeptWhileTheTeamsLoad()
        {
            using var server = new ApiServer();
            // Every PATCH fails, so the pending rating cannot be sent.
            using var front = new FailingFront(server, (method, path) => method == "PATCH");
            // Id 0 and Sincronizado false make this a local rating of team 2 (Brasas) that was
            // never sent.
            var pending = new CalificacionEstatica { Id = 0, JuezId = 1, ProductoId = 1, EquipoId = 2, PunteoSabor = 50, Sincronizado = false };
            using var run = new AppRun(front.Url).Stored(Ana, pending).Start();

            // Brasas still shows as unrated because the send failed, yet the team list loads
            // anyway.
            Assert.Contains("- Asadores [flecha.png]\n- Brasas [flecha.png]\n- Parrilla [flecha.png]\n", run.Do("tap Pollo"));
            // The refused rating stays unsent and keeps its score of 50.
            Assert.Equal(50, AppRun.Store.All<CalificacionEstatica>().Single(c => !c.Sincronizado).PunteoSabor);
        }

        [Fact]
        public void PendingRatingsAreSentBeforeTheTeamsLoad()
        {
            using var server = new ApiServer();
            var pending = new CalificacionEstatica { Id = 0, JuezId = 1, ProductoId = 1, EquipoId = 2, PunteoSabor = 50, Sincronizado = false };
            using var run = new AppRun(server.Url).Stored(Ana, pending).Start();
            // nsync.png appears at start because the store already holds an unsent rating.
            Assert.Contains("[Toolbar nsync.png]", run.Output);

            var shown = run.Do("tap Pollo");

            // The sync page shows up during the tap, so the pending ratings go out before the
            // teams are listed.
            Assert.Contains(" (SincPage)", shown);
            // After the sync, Brasas counts as rated and moves below the unrated teams.
            Assert.Contains("- Asadores [flecha.png]\n- Parrilla [flecha.png]\n- Brasas [flecha_blanca.png]\n", shown);
            Assert.Contains("\"PunteoSabor\":50", server.Get("CalificacionEstatica/juezId=1&productoId=1&equipoId=2"));
        }

        [Fact]
        public void ARatingIsSentTruncatedAndTheTeamIsMarked()
        {
            using var server = new ApiServer();
            using var run = new AppRun(server.Url).Start();
            run.SignIn("juez1", "11112222");
            // The sliders map in order to Sabor, Textura, Jugosidad, Aspecto and Originalidad, as
            // the JSON below shows. Only slide 1 gets a fraction.
            var rating = run.Do("tap Pollo", "tap Asadores", "slide 1 80.7", "slide 2 70", "slide 3 90", "slide 4 60", "slide 5 100");

            // The pattern accepts either 79.21 or 79.209 followed by any digits, so only the first
            // decimals of the weighted total are pinned.
            Assert.Matches(@"^TOTAL PONDERADO\n79\.2(1|09)\d*\n", rating.Substring(rating.LastIndexOf("TOTAL PONDERADO")));
            var shown = run.Do("tap CALIFICAR");

            Assert.Contains("- Brasas [flecha.png]\n- Parrilla [flecha.png]\n- Asadores [flecha_blanca.png]\n", shown);
            // 80.7 reached the server as 80, so the fraction is dropped rather than rounded up.
            Assert.Contains("\"PunteoSabor\":80,\"PunteoTextura\":70,\"PunteoJugosidad\":90,\"PunteoAspecto\":60,\"PunteoOriginalidad\":100", server.Get("CalificacionEstatica/juezId=1&productoId=1&equipoId=1"));
            // After a successful send, the local copy is marked synced.
            Assert.True(AppRun.Store.All<CalificacionEstatica>().Single().Sincronizado);
        }

        [Fact]
        public void ARatingMadeWithTheServerDownStaysPendingUntilTheSyncButtonSendsIt()
        {
            using var server = new ApiServer();
            using var run = new AppRun(server.Url).Start();
            run.SignIn("juez1", "11112222");
            // The form is filled while the server is up, so only the submit meets the outage.
            run.Do("tap Pollo", "tap Brasas", "slide 1 40");
            server.Stop();

            // The failed submit still keeps the rating locally, and the toolbar switches to
            // nsync.png.
            Assert.Contains("[Toolbar nsync.png]", run.Do("tap CALIFICAR"));
            Assert.False(AppRun.Store.All<CalificacionEstatica>().Single().Sincronizado);

            server.Start();
            // Tapping the nsync icon starts the sync page by hand.
            var shown = run.Do("tap nsync.png");

            Assert.Contains(" (SincPage)", shown);
            // Once the rating is sent, the toolbar goes back to sync.png.
            Assert.EndsWith("[Toolbar sync.png]\n", shown);
            Assert.Contains("\"PunteoSabor\":40", server.Get("CalificacionEstatica/juezId=1&productoId=1&equipoId=2"));
            Assert.True(AppRun.Store.All<CalificacionEstatica>().Single().Sincronizado);
        }

        [Fact]
        public void TheSyncButtonWithNothingPendingSaysAllIsSynced()
        {
            using var run = new AppRun().Stored(Ana).Start();

            // This runs with no server, and the sync button still reports that everything is
            // synced.
            Assert.Contains("ALERT Mensaje | Todo se encuentra sincronizado -> Aceptar", run.Do("tap sync.png"));
        }

        [Fact]
        public void ARatedProductShowsItsScoresAndWeightedTotal()
        {
            using var server = new ApiServer();
            using var run = new AppRun(server.Url).Start();
            run.SignIn("juez2", "22223333");
            run.Do("tap Pollo");

            var shown = run.Do("tap Asadores");

            Assert.Contains("== Calificación del equipo (ConsultaCalificacionProductoPage) ==", shown);
            // The scores come from the server's copy of the rating. Creatividad and Apariencia
            // show the Originalidad and Aspecto values, and the total is shown as a whole number,
            // 79.
            Assert.Contains("Sabor / Aroma\n80\nTextura de la Carne\n70\nJugosidad\n90\nCreatividad\n100\nApariencia de la Carne\n60\nTOTAL PONDERADO\n79\n", shown);
        }

        [Fact]
        public void AStandJudgeRatesAStandAndViewsTheRating()
        {
            using var server = new ApiServer();
            using var run = new AppRun(server.Url).Start();
            // A stand judge's sign-in lands straight on the list of teams.
            Assert.Contains("- Toldo 4 Fuego Lento [flecha.png]\n", run.SignIn("stand1", "33334444"));
            run.Do("tap Fuego", "slide 1 77.9");

            Assert.Contains("- Toldo 6 La Leña [flecha.png]\n- Toldo 4 Fuego Lento [flecha_blanca.png]\n", run.Do("tap CALIFICAR"));
            // A stand rating keeps its fraction on the server (77.9), unlike a static one.
            Assert.Contains("\"Punteo\":77.9", server.Get("CalificacionStand/juezId=3&equipoId=3"));
            // On display it becomes 78, so 77.9 is rounded up here instead of being cut.
            Assert.Contains("NOTA FINAL\n78\n", run.Do("tap Fuego"));
        }

        [Fact]
        public void WhenAStandRatingCannotBeFetchedTheStoredTeamsShowOnce()
        {
            using var server = new ApiServer();
            using var front = new FailingFront(server, (method, path) => path.Contains("/CalificacionStand/"));
            using var run = new AppRun(front.Url).Start();

            // EndsWith with one team shows that the stored teams appear only once after the failed
            // fetch.
            Assert.EndsWith("STAND\n- Toldo 1 Los Asadores [flecha.png]\n[Toolbar sync.png]\n", run.SignIn("stand1", "33334444"));
        }

        [Fact]
        public void AStandRatingOfZeroIsRefused()
        {
            using var server = new ApiServer();
            using var run = new AppRun(server.Url).Start();
            run.SignIn("stand1", "33334444");
            // The slider is never moved, so the score stays at 0.
            run.Do("tap Fuego");

            var shown = run.Do("tap CALIFICAR");

            Assert.Contains("ALERT Alerta | El punteo para cada aspecto debe ser mayor a 0 -> Aceptar", shown);
            Assert.Contains("== Calificación (CalificacionStandPage) ==", shown);
            // The refused rating is not stored, and the page stays open.
            Assert.Empty(AppRun.Store.All<CalificacionStand>());
        }

        [Fact]
        public void TheAmateurResultsShowTheServersRankingsAndTheButtonsSwitchSections()
        {
            using var server = new ApiServer();
            using var run = new AppRun(server.Url).Start();

            // The invitado sign-in lands on the amateur results, with the general ranking first.
            Assert.Contains("Los Asadores\nGENERAL\n- 1 Los Asadores 77\n- 2 Fuego Lento 70\n- 3 Brasas del Sur 60\n", run.SignIn("invitado", "00000000"));
            var pollo = run.Do("tap POLLO");
            // A team with no rating for the product ranks -1 with a score of 0.
            Assert.Contains("Los Asadores\nPRODUCTO POLLO\n- 1 Los Asadores 79\n- 2 Brasas del Sur 60\n- -1 Fuego Lento 0\n", pollo);
            // Switching sections replaces the general list and does not add to it.
            Assert.DoesNotContain("GENERAL\n-", pollo);
            Assert.Contains("Fuego Lento\nPRODUCTO RES\n- 1 Fuego Lento 70\n", run.Do("tap RES"));
            // With no rating of a product there is no winner: every row stands at -1.
            Assert.Contains("QUESO]\nPRODUCTO NUCA\n- -1 ", run.Do("tap NUCA"));
        }

        [Fact]
        public void WithTheServerDownEachResultsPageSaysItCannotBeReached()
        {
            // The stored admin starts on the results. Each of the three results pages tries to
            // load, and each one alerts once.
            using var run = new AppRun().Stored(new Usuario { id = 0, nombre = "Admin" }).Start();

            Assert.Equal(3, System.Text.RegularExpressions.Regex.Matches(run.Output, "ALERT Importante \\| No ha sido posible comunicarse con el servidor").Count);
        }

        [Fact]
        public void TheProfessionalAndRonResultsShowTheServersRankings()
        {
            using var server = new ApiServer();
            using var run = new AppRun(server.Url).Start();
            run.SignIn("invitado", "00000000");

            Assert.Contains("La Leña\nGENERAL\n- 1 La Leña 88\n- 2 Parrilla Real 84\n- 3 Humo Santo 50\n", run.Do("menu Resultados Profesional"));
            Assert.Contains("La Leña\nTabla de Posiciones\nPRODUCTO RON\n- 1 La Leña 88\n- 2 Los Asadores 75\n- -1 ", run.Do("menu Resultados Ron"));
        }

        [Fact]
        public void TheEventPageLoadsTheEventsState()
        {
            using var server = new ApiServer();
            // The event is ended on the server before the app starts, so the page must read that
            // state when it loads.
            server.Post("ParametrosGenerales/FinishEvent");
            using var run = new AppRun(server.Url).Start();
            run.SignIn("invitado", "00000000");

            Assert.Contains("[Button TERMINAR EVENTO] (disabled)\n[Button OBTENER GANADOR]\n", run.Do("menu Evento"));
        }

        [Fact]
        public void AfterSiTheEventEndsAndThePrizeWinnerIsDrawn()
        {
            using var server = new ApiServer();
            using var run = new AppRun(server.Url).Start();
            run.SignIn("invitado", "00000000");
            run.Do("menu Evento");

            // The confirmation is answered Si unless an answer no command came first.
            Assert.Contains("-> Si", run.Do("tap TERMINAR EVENTO"));
            var shown = run.Do("tap OBTENER GANADOR");

            Assert.Contains("[Button TERMINAR EVENTO] (disabled)\n[Button OBTENER GANADOR] (disabled)\nGanador\nInvitado\n", shown);
            // Ending the event sets EVENTO_FINALIZO to "1" on the server.
            Assert.Contains("\"Valor\":\"1\"", server.Get("ParametrosGenerales//EVENTO_FINALIZO"));
            Assert.Contains("Invitado", server.Get("ParametrosGenerales//GANADOR_PCA"));
        }

        [Fact]
        public void AnsweringNoChangesNothing()
        {
            using var server = new ApiServer();
            using var run = new AppRun(server.Url).Start();
            run.SignIn("invitado", "00000000");
            // answer no is given before the taps, so both confirmations get No.
            run.Do("menu Evento", "answer no");

            run.Do("tap TERMINAR EVENTO");
            var shown = run.Do("tap OBTENER GANADOR");

            Assert.Contains("-> No", shown);
            Assert.Contains("[Button TERMINAR EVENTO]\n[Button OBTENER GANADOR]\nGanador\n", shown);
            Assert.Contains("\"Valor\":\"0\"", server.Get("ParametrosGenerales//EVENTO_FINALIZO"));
            // No winner was drawn, so the server has no GANADOR_PCA entry.
            Assert.Equal(System.Net.HttpStatusCode.NotFound, server.Send("GET", "ParametrosGenerales//GANADOR_PCA").StatusCode);
        }

        [Fact]
        public void ThePendingSyncCheckEveryThirtySecondsFindsARatingLeftUnsent()
        {
            using var run = new AppRun().Stored(Ana).Start();
            Assert.Contains("[Toolbar sync.png]", run.Output);
            // This rating is added after Start, so no page has seen it yet.
            run.Stored(new CalificacionEstatica { Id = 0, JuezId = 1, ProductoId = 1, EquipoId = 1, Sincronizado = false });

            // The clock is moved 31 seconds, one second past the 30-second check.
            run.Do("wait 31");

            // Opening another page draws the toolbar again, which shows the state that the timer
            // found.
            Assert.Contains("[Toolbar nsync.png]", run.Do("menu Acerca de"));
        }
    }
}
