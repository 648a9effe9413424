/*
 * Sits between the app and ApiServer. The constructor starts an HttpListener on a new port and
 * runs Serve in the background, which handles one request at a time. For each request, Serve asks
 * fails with the method and raw URL. It then either answers 503, or relays the request with its
 * body and content type to the server and copies back the status, content type and body. Dispose
 * stops the listener, which ends the loop.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace BRARITOR.Syvelix.App.Tests
{
    // A front to the stand-in server on a loopback port of its own: it passes every request on,
    // but answers those that `fails` picks with a server error, as a server in trouble does.
    sealed class FailingFront : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        readonly HttpListener listener = new HttpListener();
        readonly ApiServer server;
        readonly Func<string, string, bool> fails;

        public FailingFront(ApiServer server, Func<string, string, bool> fails)
        {
            this.server = server;
            this.fails = fails;
            Port = AppRun.FreePort();
            listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            listener.Start();
            Task.Run(Serve);
        }

        public int Port { get; }

        public string Url => $"http://127.0.0.1:{Port}/api/";

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // Stopping the listener makes GetContextAsync throw. The filter turns only that
                // case into a return, so any other error ends the task.
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                var request = context.Request;
                var response = context.Response;
                byte[] body;
                if (fails(request.HttpMethod, request.RawUrl))
                {
                    response.StatusCode = 503;
                    body = System.Text.Encoding.UTF8.GetBytes("Service Unavailable");
                }
                else
                {
                    // RawUrl carries the path and query, so GET /api/Producto on this front
                    // becomes GET /api/Producto on the server's port.
                    var sent = new HttpRequestMessage(new HttpMethod(request.HttpMethod), $"http://127.0.0.1:{server.Port}{request.RawUrl}");
                    if (request.HasEntityBody)
                    {
                        sent.Content = new StreamContent(request.InputStream);
                        sent.Content.Headers.TryAddWithoutValidation("Content-Type", request.ContentType);
                    }
                    var answer = await http.SendAsync(sent);
                    response.StatusCode = (int)answer.StatusCode;
                    response.ContentType = answer.Content.Headers.ContentType?.ToString();
                    body = await answer.Content.ReadAsByteArrayAsync();
                }
                await response.OutputStream.WriteAsync(body);
                response.Close();
            }
        }

        public void Dispose() => listener.Stop();
    }
}
