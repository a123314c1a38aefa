// Replacement for the outside servers the game calls: a subscription check and a country look-up,
// on loopback ports given on the command line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

class Program
{
    // One line of the range table: first and last address (as numbers) and the country code.
    record Range(uint First, uint Last, string Country);

    static string subscribersFile = "subscribers.txt";
    static List<Range> ranges = new List<Range>();

    static int Main(string[] args)
    {
        int subscriptionPort = 0, countryPort = 0;
        string rangesFile = Path.Combine(AppContext.BaseDirectory, "ranges.txt");
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--subscription-port": subscriptionPort = int.Parse(args[i + 1]); break;
                case "--country-port": countryPort = int.Parse(args[i + 1]); break;
                case "--subscribers": subscribersFile = args[i + 1]; break;
                case "--ranges": rangesFile = args[i + 1]; break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        }
        if (subscriptionPort == 0 || countryPort == 0)
        {
            Console.Error.WriteLine("usage: Servers --subscription-port P1 --country-port P2 [--subscribers FILE] [--ranges FILE]");
            return 2;
        }

        foreach (string line in File.ReadAllLines(rangesFile))
        {
            string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 3 && !line.StartsWith("#"))
            {
                ranges.Add(new Range(ToNumber(IPAddress.Parse(parts[0])), ToNumber(IPAddress.Parse(parts[1])), parts[2]));
            }
        }

        string subscriptionUrl = "http://127.0.0.1:" + subscriptionPort + "/";
        string countryUrl = "http://127.0.0.1:" + countryPort + "/";
        Task subscription = Serve(subscriptionUrl, Subscription);
        Task country = Serve(countryUrl, Country);
        Console.WriteLine("listening subscription=" + subscriptionUrl + " country=" + countryUrl);
        Task.WaitAll(subscription, country);
        return 0;
    }

    // Answers every request to the prefix with the JSON the handler makes.
    static Task Serve(string prefix, Func<HttpListenerRequest, object> handler)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        return Task.Run(async () =>
        {
            while (true)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(handler(context.Request)));
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        });
    }

    // Subscribed only when the name is a line of the subscribers file, read on every request.
    static object Subscription(HttpListenerRequest request)
    {
        string name = request.QueryString["username"] ?? "";
        // A blank line names nobody, so the empty name is never subscribed.
        bool subscribed = name != "" && File.Exists(subscribersFile)
            && Array.Exists(File.ReadAllLines(subscribersFile), line => line.Trim() == name);
        Console.WriteLine("subscription " + name + ": " + subscribed);
        // The game reads the first "isSubscribed" in the text, so it comes before the echoed name.
        return new { isSubscribed = subscribed, username = name };
    }

    // The country of the caller's address from the range table.
    static object Country(HttpListenerRequest request)
    {
        IPAddress address = request.RemoteEndPoint.Address.MapToIPv4();
        uint number = ToNumber(address);
        Range range = ranges.Find(r => r.First <= number && number <= r.Last);
        Console.WriteLine("country " + address + ": " + (range == null ? "none" : range.Country));
        if (range == null)
        {
            return new { status = "fail", message = "reserved range" };
        }
        return new { status = "success", countryCode = range.Country, query = address.ToString() };
    }

    static uint ToNumber(IPAddress address)
    {
        byte[] b = address.GetAddressBytes();
        return (uint)b[0] << 24 | (uint)b[1] << 16 | (uint)b[2] << 8 | b[3];
    }
}
