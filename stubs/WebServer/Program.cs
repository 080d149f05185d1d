// Starts the stand-in web server: dotnet run --project stubs/WebServer -- FOLDER [PORT]
// (README.md). It prints each request it receives.
using System;
using System.Threading;

namespace WebServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new StandInServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 8080) { Log = Console.Out };
            server.Start();
            Console.WriteLine("Serving " + args[0] + " on http://127.0.0.1:" + server.Port + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
