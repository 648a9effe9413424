// Part of the text host that stands in for the Android platform: one run of the app, from its
// start to its sleep, on the thread that creates it, with what it shows written as text.
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Xamarin.Forms;

namespace BRARITOR.Syvelix.Host
{
    public sealed class Session : IDisposable
    {
        const string Help = "commands: show | tap TEXT | type PLACEHOLDER TEXT | slide N VALUE | refresh | menu [TITLE] | back | answer yes|no | wait SECONDS | quit";

        readonly TextWriter output;
        readonly SynchronizationContext before = SynchronizationContext.Current;
        readonly MainLoop loop = new MainLoop();
        readonly Screen screen;
        readonly App.App app;

        // Sets App.apiUrl to the given address (where there is one), creates App, starts it and
        // shows its first page.
        public Session(TextWriter output, string apiUrl = null)
        {
            this.output = output;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
            if (apiUrl != null)
                App.App.apiUrl = apiUrl;
            SynchronizationContext.SetSynchronizationContext(loop);
            HttpWatch.Start();
            PlatformServices.Init(loop, output);
            screen = new Screen(output);
            loop.AfterWork = screen.Sync;
            loop.Unhandled = e => output.WriteLine("UNHANDLED " + e);

            app = new App.App();
            screen.Sync();
            app.SendStart();
            loop.RunUntilIdle();
            output.Write(screen.Print());
        }

        // The page on screen.
        public Page Shown => Screen.Shown();

        // Runs one command line and shows the page after it; false once the line says quit.
        public bool Command(string line)
        {
            line = line.Trim();
            if (line.Length == 0)
                return true;
            output.WriteLine("> " + line);
            var parts = line.Split(' ', 2);
            if (parts[0] == "quit")
                return false;
            string problem = null;
            try
            {
                problem = Run(parts[0], parts.Length > 1 ? parts[1].Trim() : "");
            }
            catch (Exception e)
            {
                output.WriteLine("UNHANDLED " + e);
            }
            if (problem != null)
                output.WriteLine("! " + problem);
            screen.Sync();
            loop.RunUntilIdle();
            output.Write(screen.Print());
            return true;
        }

        string Run(string command, string rest)
        {
            var words = rest.Split(' ', 2);
            switch (command)
            {
                case "show":
                    return null;
                case "tap":
                    return screen.Tap(rest);
                case "type":
                    return screen.Type(words[0], words.Length > 1 ? words[1] : "");
                case "slide":
                    return words.Length > 1 && int.TryParse(words[0], out var n) && double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var v)
                        ? screen.Slide(n, v) : "slide N VALUE";
                case "refresh":
                    return screen.Refresh();
                case "menu":
                    return screen.Menu(rest);
                case "back":
                    return screen.Back();
                case "answer":
                    screen.AnswerYes = rest != "no";
                    return null;
                case "wait":
                    if (!double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
                        return "wait SECONDS";
                    loop.RunFor(TimeSpan.FromSeconds(seconds));
                    return null;
                default:
                    return Help;
            }
        }

        // Sends the app to sleep, as leaving it does.
        public void Dispose()
        {
            app.SendSleep();
            loop.RunUntilIdle();
            screen.Dispose();
            SynchronizationContext.SetSynchronizationContext(before);
        }
    }
}
