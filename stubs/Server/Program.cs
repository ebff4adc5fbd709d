// Stand-in for the vendor's online services: starts StandInServer from the command line.
// Usage: mono BraroVan.StandInServer.exe <port> <state folder> [<extra port>...]  (11434 answers as a local Ollama)
namespace BraroVan.StandInServer;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 2 || !int.TryParse(args[0], out int port))
        {
            Console.Error.WriteLine("usage: BraroVan.StandInServer <port> <state folder> [<extra port>...]");
            return 2;
        }
        using var server = new StandInServer(port, args[1], args.Skip(2).Select(int.Parse).ToArray());
        server.Start();
        Console.WriteLine("Stand-in server on " + server.BaseUrl + ", state in " + server.StateDir);
        using var stop = new ManualResetEvent(false);
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
        stop.WaitOne();
        return 0;
    }
}
