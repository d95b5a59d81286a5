// Stand-in for the Easypaisa payment gateway: a loopback HTTP server for the shop (OTC) and mobile account (MA)
// transactions and the card payment page. It bills nothing: orders stay unpaid unless a test sets AnswerPaid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Easypaisa
{
    public class EasypaisaOrder
    {
        public string OrderId { get; set; }
        public string Type { get; set; }
        public double Amount { get; set; }
        public string MobileAccountNo { get; set; }
        public string EmailAddress { get; set; }
        public string TokenExpiry { get; set; }
        public bool Paid { get; set; }
    }

    public class EasypaisaServer : IDisposable
    {
        const string ApiPath = "/easypay-service/rest/v4/";

        readonly HttpListener listener = new HttpListener();
        readonly List<EasypaisaOrder> orders = new List<EasypaisaOrder>();

        public bool AnswerPaid { get; set; }

        EasypaisaServer() { }

        public static EasypaisaServer Start(int port = 14380)
        {
            var server = new EasypaisaServer();
            server.listener.Prefixes.Add("http://localhost:" + port + "/");
            server.listener.Start();
            Task.Run(server.Serve);
            return server;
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
            var request = context.Request;
            var response = context.Response;
            try
            {
                string path = request.Url.AbsolutePath;
                if (request.HttpMethod == "POST" && path == ApiPath + "initiate-otc-transaction")
                    InitiateOtc(request, response);
                else if (request.HttpMethod == "POST" && path == ApiPath + "initiate-ma-transaction")
                    InitiateMa(request, response);
                else if (request.HttpMethod == "GET" && path == "/card-payment")
                    CardPayment(request, response);
                else if (request.HttpMethod == "GET" && path == "/confirm.php")
                    Confirm(request, response);
                else
                    response.StatusCode = 404;
            }
            catch (Exception)
            {
                response.StatusCode = 400;
            }
            response.Close();
        }

        void InitiateOtc(HttpListenerRequest request, HttpListenerResponse response)
        {
            var body = ReadJson(request);
            var order = new EasypaisaOrder
            {
                OrderId = Text(body, "orderId"),
                Type = "OTC",
                Amount = body.GetProperty("transactionAmount").GetDouble(),
                MobileAccountNo = Text(body, "msisdn"),
                EmailAddress = Text(body, "emailAddress"),
                TokenExpiry = Text(body, "tokenExpiry")
            };
            Add(order);

            WriteJson(response, new Dictionary<string, object>
            {
                ["orderId"] = order.OrderId,
                ["storeId"] = 0,
                ["paymentToken"] = new Random().Next(10000000, 100000000).ToString(),
                ["responseCode"] = "0000",
                ["responseDesc"] = "SUCCESS",
                ["paymentTokenExpiryDateTime"] = order.TokenExpiry
            });
        }

        void InitiateMa(HttpListenerRequest request, HttpListenerResponse response)
        {
            var body = ReadJson(request);
            var order = new EasypaisaOrder
            {
                OrderId = Text(body, "orderId"),
                Type = "MA",
                Amount = body.GetProperty("transactionAmount").GetDouble(),
                MobileAccountNo = Text(body, "mobileAccountNo"),
                EmailAddress = Text(body, "emailAddress"),
                Paid = AnswerPaid
            };
            Add(order);

            WriteJson(response, new Dictionary<string, object>
            {
                ["orderId"] = order.OrderId,
                ["storeId"] = 0,
                ["responseCode"] = order.Paid ? "0000" : "0001",
                ["responseDesc"] = order.Paid ? "SUCCESS" : "SYSTEM ERROR"
            });
        }

        void CardPayment(HttpListenerRequest request, HttpListenerResponse response)
        {
            var query = request.QueryString;
            var order = new EasypaisaOrder
            {
                OrderId = query["orderId"],
                Type = "CARD",
                Amount = double.Parse(query["transactionAmount"], CultureInfo.InvariantCulture),
                MobileAccountNo = query["mobileAccountNo"],
                EmailAddress = query["emailAddress"],
                Paid = AnswerPaid
            };
            Add(order);

            response.StatusCode = 302;
            response.RedirectLocation = request.Url.GetLeftPart(UriPartial.Authority) + "/confirm.php?orderId=" + Uri.EscapeDataString(order.OrderId);
        }

        void Confirm(HttpListenerRequest request, HttpListenerResponse response)
        {
            string orderId = request.QueryString["orderId"] ?? "";
            EasypaisaOrder order;
            lock (orders)
                order = orders.LastOrDefault(o => o.Type == "CARD" && o.OrderId == orderId);
            bool paid = order != null && order.Paid;

            string html = "<html><body><span id=\"status\">" + (paid ? "true" : "false") + "</span><span id=\"orderId\">" + WebUtility.HtmlEncode(orderId) + "</span></body></html>";
            Write(response, "text/html; charset=utf-8", html);
        }

        void Add(EasypaisaOrder order)
        {
            lock (orders)
                orders.Add(order);
        }

        static JsonElement ReadJson(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return JsonDocument.Parse(reader.ReadToEnd()).RootElement;
        }

        static string Text(JsonElement body, string name)
        {
            return body.TryGetProperty(name, out var value) && value.ValueKind != JsonValueKind.Null ? value.ToString() : null;
        }

        static void WriteJson(HttpListenerResponse response, object value)
        {
            Write(response, "application/json", JsonSerializer.Serialize(value));
        }

        static void Write(HttpListenerResponse response, string contentType, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
