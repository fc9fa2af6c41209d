// Stand-in for Microsoft SQL Server (not available here): the command line.
//   dotnet run --project stubs/SqlServer -- --port 14330 --data <folder> [--database Name]... [--script Name=file.sql]... [--trace]
// Listens on 127.0.0.1 and prints "listening on 127.0.0.1:<port>" when ready.
namespace SqlServerStandIn;

public static class Program
{
    public static bool Trace;

    public static int Main(string[] args)
    {
        int port = int.TryParse(Environment.GetEnvironmentVariable("SQLSTANDIN_PORT"), out var ep) ? ep : 14330;
        string data = Environment.GetEnvironmentVariable("SQLSTANDIN_DATA") ?? Path.Combine(Path.GetTempPath(), "sqlserver-standin");
        var createDbs = new List<string>();
        var scripts = new List<(string db, string file)>();
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--port" when i + 1 < args.Length: port = int.Parse(args[++i]); break;
                case "--data" when i + 1 < args.Length: data = args[++i]; break;
                case "--database" when i + 1 < args.Length: createDbs.Add(args[++i]); break;
                case "--script" when i + 1 < args.Length && args[i + 1].Contains('='):
                    var script = args[++i].Split('=', 2); createDbs.Add(script[0]); scripts.Add((script[0], script[1])); break;
                case "--trace": Trace = true; break;
                case "-h": case "--help":
                    Console.WriteLine("usage: SqlServerStandIn --port <port> --data <folder> [--database <name>]... [--script <name>=<file.sql>]... [--trace]");
                    Console.WriteLine("A stand-in for Microsoft SQL Server: speaks TDS 7.4 on 127.0.0.1, keeps each database in <folder>/<name>.mdf.sqlite.");
                    return 0;
                default: Console.Error.WriteLine("unknown argument: " + args[i]); return 2;
            }
        }
        var engine = new Engine(data);
        foreach (var d in createDbs) if (engine.GetDb(d) == null) engine.CreateDbFile(d);
        foreach (var (db, file) in scripts)
        {
            // A schema script (batches split on GO) runs into its database before the server listens.
            using var session = new Session(engine, engine.GetDb(db), "sa", "script") { Out = new TokenWriter() };
            session.RunBatch(File.ReadAllText(file));
            if (session.LastErrorMessage != null) { Console.Error.WriteLine($"{file}: error {session.LastError}: {session.LastErrorMessage}"); return 1; }
        }
        new TdsListener(engine, port).Run();
        return 0;
    }
}
