// Stand-in for the Microsoft display catalog (displaycatalog.md.mp.microsoft.com), a server that
// this machine cannot reach. It listens on 127.0.0.1 only, on the port it is given, and serves the
// products of the JSON file it is given ({"ProductID": {"ListPrice": 4.99, "MSRP": 6.99}}), read
// again at each request. It takes requests sent to it as a proxy (absolute URI in the request line),
// prints each request's target, and answers an unknown product with no "Product", as the catalog does.
// Usage: mono DisplayCatalog.exe PORT PRODUCTS.json
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;

namespace DisplayCatalog
{
    public class Program
    {
        static void Main(string[] args)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("Listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    string target = reader.ReadLine().Split(' ')[1];
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    Console.WriteLine("GET " + target);

                    string productID = new Uri(new Uri("http://displaycatalog.md.mp.microsoft.com/"), target).Segments.Last();
                    JToken price = JObject.Parse(File.ReadAllText(args[1]))[productID];
                    string status = "404 Not Found";
                    JObject body = new JObject();
                    if (price != null)
                    {
                        status = "200 OK";
                        // Builds only the path that MyList.UpdatePrice reads, while a real catalog
                        // product carries many more fields.
                        body = JObject.Parse("{\"Product\":{\"DisplaySkuAvailabilities\":[{\"Availabilities\":[{\"OrderManagementData\":{}}]}]}}");
                        body.SelectToken("Product.DisplaySkuAvailabilities[0].Availabilities[0].OrderManagementData")["Price"] = price;
                    }

                    byte[] content = Encoding.UTF8.GetBytes(body.ToString());
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: application/json\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(content, 0, content.Length);
                }
            }
        }
    }
}
