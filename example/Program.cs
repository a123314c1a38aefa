using System;
using System.IO;
using Unity.Notifications.Android;

namespace Example
{
    /// <summary>
    /// The start: reads the settings, builds the scene, runs a few frames, then takes typed
    /// commands from standard input until quit or the end of input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = "main";
            string dataPath = Path.Combine(Directory.GetCurrentDirectory(), "save");
            // The replacement servers' default ports; the address in the code is never used.
            string subscriptionUrl = "http://127.0.0.1:8081/";
            string countryUrl = "http://127.0.0.1:8082/";

            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--notification-tap")
                {
                    // Opened as if from a tapped notification: the device holds its intent.
                    AndroidNotificationCenter.LastIntent = new AndroidNotificationIntentData(1, "1", new AndroidNotification());
                    continue;
                }
                if (i + 1 >= args.Length)
                {
                    Console.Error.WriteLine("missing value for " + args[i]);
                    return 2;
                }
                switch (args[i])
                {
                    case "--scene": scene = args[++i]; break;
                    case "--data": dataPath = args[++i]; break;
                    case "--subscription-url": subscriptionUrl = args[++i]; break;
                    case "--country-url": countryUrl = args[++i]; break;
                    default:
                        Console.Error.WriteLine("unknown setting " + args[i]);
                        return 2;
                }
            }

            Directory.CreateDirectory(dataPath);
            StandIn.Engine.PersistentDataPath = Path.GetFullPath(dataPath);
            StandIn.Engine.Log = Console.Out;

            switch (scene)
            {
                case "main":
                    MainScene.Build(subscriptionUrl, countryUrl);
                    break;
                case "demo":
                    DemoScene.Build();
                    break;
                default:
                    Console.Error.WriteLine("unknown scene " + scene + " (main or demo)");
                    return 2;
            }

            // A few frames, so the start state is entered and its screens have faded in.
            StandIn.Engine.Run(1f);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                if (!Host.Execute(line, Console.Out))
                {
                    break;
                }
            }
            return 0;
        }
    }
}
