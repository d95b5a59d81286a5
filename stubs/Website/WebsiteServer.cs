// Stand-in for the company's website: a loopback HTTP server for the pages the app shows in its web views
// (each trip's About page, the privacy policy, the blog posts), kept as HTML files in pages/. Any other path is 404.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Website
{
    public class WebsiteServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string pages = Path.Combine(AppContext.BaseDirectory, "pages");

        WebsiteServer() { }

        public static WebsiteServer Start(int port = 14370)
        {
            var server = new WebsiteServer();
            server.listener.Prefixes.Add("http://localhost:" + port + "/");
            server.listener.Start();
            Task.Run(server.Serve);
            return server;
        }

        async Task Serve()
        {
            try
            {
                while (true)
                {
                    var context = await listener.GetContextAsync();
                    _ = Task.Run(() => Handle(context));
                }
            }
            catch (Exception) when (!listener.IsListening)
            {
            }
        }

        // /trips/1 is pages/trips/1.html.
        void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            string file = Path.Combine(pages, context.Request.Url.AbsolutePath.Trim('/') + ".html");
            if (context.Request.HttpMethod == "GET" && File.Exists(file))
            {
                var bytes = File.ReadAllBytes(file);
                response.ContentType = "text/html; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            else
                response.StatusCode = 404;
            response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
