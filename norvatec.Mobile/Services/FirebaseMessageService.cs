/*
 * Sends one push notification by POSTing a JSON message to the configured messaging URL, with the
 * server key and sender id fields as header values. The blocking WebRequest work runs on a
 * thread-pool thread, and the response body it captures is returned as a raw string.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace norvatec.Mobile.Services
{
    public class FirebaseMessageService
    {
        string ServerKey = "YOUR_FCM_SERVER_KEY";
        string SenderId = "YOUR_FCM_SENDER_ID";

        public async Task<string> SendMessage(string sendTo, string notificationTitle, string notificationMessage, object notificationData)
        {
            string streamResponse = "";

            await Task.Run(() =>
            {
                WebRequest tRequest = WebRequest.Create(Properties.Resources.FcmUrl);
                tRequest.Method = "post";

                tRequest.Headers.Add(string.Format("Authorization: key={0}", ServerKey));
                tRequest.Headers.Add(string.Format("Sender: id={0}", SenderId));

                tRequest.ContentType = "application/json";
                // The payload is serialized as is: to, priority, content_available, notification
                // with title and body, and data. A null notificationData is written as "data":
                // null under Json.NET's default settings.
                var payload = new
                {
                    to = sendTo,
                    priority = "high",
                    content_available = true,
                    notification = new
                    {
                        title = notificationTitle,
                        body = notificationMessage
                    },
                    data = notificationData
                };

                string postbody = JsonConvert.SerializeObject(payload);
                Byte[] byteArray = Encoding.UTF8.GetBytes(postbody);
                // ContentLength must be the UTF-8 byte count, not the string length, and it must
                // be set before the request stream is opened.
                tRequest.ContentLength = byteArray.Length;
                using (Stream dataStream = tRequest.GetRequestStream())
                {
                    dataStream.Write(byteArray, 0, byteArray.Length);
                }
                // GetResponse throws WebException for an error status. That exception escapes
                // Task.Run and surfaces at the caller's await, so no string is returned in that
                // case.
                using (StreamReader sr = new StreamReader(tRequest.GetResponse().GetResponseStream()))
                {
                    streamResponse = sr.ReadToEnd();
                }
            });

            return streamResponse;
        }
    }
}
