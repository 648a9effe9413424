/*
 * Runs the API server as a child dotnet process for the tests. The constructor picks a port and
 * starts it, and Start returns once a GET of Producto answers. Get, Send and Post make blocking
 * calls against its /api/ address. Stop, which Dispose calls, kills the process tree, and a later
 * Start brings the server back on the same port.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;

namespace BRARITOR.Syvelix.App.Tests
{
    // The stand-in server, started as its own process on a free loopback port.
    sealed class ApiServer : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        Process process;

        public ApiServer()
        {
            Port = AppRun.FreePort();
            Start();
        }

        public int Port { get; }

        public string Url => $"http://127.0.0.1:{Port}/api/";

        // Built beside this assembly: tests/X/bin/CONFIG/TFM and stubs/Api/bin/CONFIG/TFM.
        static string Dll()
        {
            // For tests/X/bin/Release/TFM, config is Release, and its fourth parent (bin, then X,
            // then tests, then the next folder up) is the root that holds stubs.
            var tfm = new DirectoryInfo(AppContext.BaseDirectory);
            var config = tfm.Parent;
            var root = config.Parent.Parent.Parent.Parent.FullName;
            return Path.Combine(root, "stubs", "Api", "bin", config.Name, tfm.Name, "Api.dll");
        }

        public void Start()
        {
            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{Dll()}\" --urls http://127.0.0.1:{Port}")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // The empty handlers together with BeginOutputReadLine and BeginErrorReadLine keep
            // draining the redirected streams, so the child does not stall on a full pipe.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            var stop = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                // A refused connection is retried every 100 ms while the process is alive and less
                // than 30 seconds have passed. Once either condition fails, the
                // HttpRequestException propagates out of Start.
                try
                {
                    Get("Producto");
                    return;
                }
                catch (HttpRequestException) when (DateTime.UtcNow < stop && !process.HasExited)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Stop()
        {
            process.Kill(true);
            process.WaitForExit();
        }

        public string Get(string path) => http.GetStringAsync(Url + path).GetAwaiter().GetResult();

        public HttpResponseMessage Send(string method, string path) =>
            http.SendAsync(new HttpRequestMessage(new HttpMethod(method), Url + path)).GetAwaiter().GetResult();

        public string Post(string path) => Send("POST", path).Content.ReadAsStringAsync().GetAwaiter().GetResult();

        public void Dispose() => Stop();
    }
}
