// Stand-in for the phone (Android device): the phone's side of Firebase Cloud Messaging, an HTTP
// endpoint (POST /fcm/send) that hands a message addressed to the phone to the app's messaging service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace AndroidDevice
{
    sealed class FcmEndpoint : IDisposable
    {
        public delegate bool Delivery(string to, string title, string body, IDictionary<string, string> data);

        readonly HttpListener listener = new HttpListener();
        readonly Delivery deliver;

        FcmEndpoint(Delivery deliver)
        {
            this.deliver = deliver;
        }

        public static FcmEndpoint Start(int port, Delivery deliver)
        {
            var endpoint = new FcmEndpoint(deliver);
            endpoint.listener.Prefixes.Add("http://localhost:" + port + "/fcm/");
            endpoint.listener.Start();
            Task.Run(endpoint.Serve);
            return endpoint;
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                // Unlike Firebase Cloud Messaging, this endpoint checks no Authorization header,
                // so a send without a server key is still delivered, and its answer holds only
                // success and failure, with no multicast_id or results.
                if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != "/fcm/send")
                {
                    response.StatusCode = 404;
                    return;
                }
                JsonElement message;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    message = JsonDocument.Parse(reader.ReadToEnd()).RootElement;
                string to = Text(message, "to");
                string title = null, body = null;
                if (message.TryGetProperty("notification", out var notification) && notification.ValueKind == JsonValueKind.Object)
                {
                    title = Text(notification, "title");
                    body = Text(notification, "body");
                }
                var data = new Dictionary<string, string>();
                if (message.TryGetProperty("data", out var values) && values.ValueKind == JsonValueKind.Object)
                {
                    foreach (var value in values.EnumerateObject())
                        data[value.Name] = value.Value.ValueKind == JsonValueKind.String ? value.Value.GetString() : value.Value.ValueKind == JsonValueKind.Null ? null : value.Value.GetRawText();
                }
                bool delivered = deliver(to, title, body, data);
                var answer = Encoding.UTF8.GetBytes(delivered ? "{\"success\":1,\"failure\":0}" : "{\"success\":0,\"failure\":1}");
                response.ContentType = "application/json";
                response.ContentLength64 = answer.Length;
                response.OutputStream.Write(answer, 0, answer.Length);
            }
            catch (Exception)
            {
                response.StatusCode = 400;
            }
            finally
            {
                response.Close();
            }
        }

        static string Text(JsonElement element, string name) =>
            element.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;

        public void Dispose()
        {
            listener.Close();
        }
    }
}
