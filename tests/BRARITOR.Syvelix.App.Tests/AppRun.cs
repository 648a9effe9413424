/*
 * Drives the app in this process for the tests. Each AppRun points HOME at a new temporary folder,
 * so the default store file starts out absent. Stored can seed that store before Start, which
 * resets App's static user and pending-sync flag and opens the Session. Do feeds commands in and
 * returns only the text they print. Without a given API address, the run uses a port that was free
 * a moment before. Dispose sends the app to sleep and deletes the folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using BRARITOR.Syvelix.App.Models;
using BRARITOR.Syvelix.Host;
using Realms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BRARITOR.Syvelix.App.Tests
{
    // One run of the app under the text host, in a home folder of its own, as a new process would
    // have it.
    sealed class AppRun : IDisposable
    {
        readonly StringWriter output = new StringWriter();
        readonly string api;
        public readonly string Home = Path.Combine(Path.GetTempPath(), "syvelix-tests-" + Guid.NewGuid().ToString("N"));

        public AppRun(string api = null)
        {
            this.api = api ?? $"http://127.0.0.1:{FreePort()}/api/";
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
        }

        public Session Session { get; private set; }

        public string Output => output.ToString();

        /// <summary>
        /// Binding port 0 lets the system choose an unused loopback port. The port is read and then
        /// released for the caller to use.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static Realm Store => Realm.GetInstance();

        public AppRun Stored(params RealmObject[] objects)
        {
            var store = Store;
            store.Write(() =>
            {
                foreach (var o in objects)
                    store.Add(o, update: true);
            });
            return this;
        }

        public AppRun Start()
        {
            App.User = new Usuario();
            App.SincronizacionPendiente = false;
            Session = new Session(output, api);
            return this;
        }

        // Runs the commands and gives what the host printed for them.
        public string Do(params string[] lines)
        {
            // Records where the output ends before these commands, so that only the text they add
            // is returned.
            var start = output.GetStringBuilder().Length;
            foreach (var line in lines)
                Session.Command(line);
            return Output.Substring(start);
        }

        public string SignIn(string user, string password) =>
            Do("tap Iniciar sesión", "type Usuario " + user, "type Contraseña " + password, "tap Ingresar");

        public void Dispose()
        {
            Session?.Dispose();
            Session = null;
            Directory.Delete(Home, true);
        }
    }
}
