// Stands in for the web time service that CommonManager.GetNICTDate asks: answers GET /cgi-bin/json
// on 127.0.0.1 (port from the argument, default 8123) with {"st": <current unix time in seconds>}.
using System;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TimeServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8123;
            Start(port);
            Console.WriteLine("Time service on http://127.0.0.1:" + port + "/cgi-bin/json");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(() => Serve(listener));
            return listener;
        }

        private static void Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                var response = context.Response;
                if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == "/cgi-bin/json")
                {
                    double st = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
                    var body = Encoding.UTF8.GetBytes("{\"st\": " + st.ToString("0.000", CultureInfo.InvariantCulture) + "}");
                    response.ContentType = "application/json";
                    response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    response.StatusCode = 404;
                }
                response.Close();
            }
        }
    }
}
