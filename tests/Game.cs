using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the host's own code in a fresh load context (fresh statics) with its own
/// DATA_PATH, passes typed lines to it and reads its output and save data.
/// </summary>
public sealed class Game : IDisposable
{
    private sealed class Context : AssemblyLoadContext
    {
        protected override Assembly Load(AssemblyName name)
        {
            var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return name.Name == "Host" || name.Name == "UI" || name.Name == "Stubs" ? LoadFromAssemblyPath(path) : null;
        }
    }

    private readonly Context context = new Context();
    private readonly StringWriter output = new StringWriter();
    private readonly object player;
    private int read;

    public string DataPath { get; }

    public Game(string dataPath = null, Action<Game> beforeStart = null)
    {
        DataPath = dataPath ?? NewDataPath();
        Environment.SetEnvironmentVariable("DATA_PATH", DataPath);
        beforeStart?.Invoke(this);
        var type = context.LoadFromAssemblyName(new AssemblyName("Host")).GetType("Player");
        player = Activator.CreateInstance(type, output);
        Invoke("Start");
    }

    public static string NewDataPath()
    {
        var path = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    private object Invoke(string method, params object[] args)
    {
        return player.GetType().GetMethod(method).Invoke(player, args);
    }

    /// <summary>Everything printed since the last call.</summary>
    public string Output()
    {
        var all = output.ToString();
        var text = all.Substring(read);
        read = all.Length;
        return text;
    }

    /// <summary>Passes the lines as typed and returns what they printed.</summary>
    public string Tap(params string[] lines)
    {
        foreach (var line in lines)
        {
            Invoke("Tap", line);
        }
        return Output();
    }

    public bool Running { get { return (bool)player.GetType().GetProperty("Running").GetValue(player); } }

    /// <summary>Calls a public static method of the game's own load context, as a test's own call.</summary>
    public void CallStatic(string assembly, string type, string method)
    {
        context.LoadFromAssemblyName(new AssemblyName(assembly)).GetType(type).GetMethod(method).Invoke(null, null);
    }

    /// <summary>Runs SQL on the save data with the sqlite3 command; rows by line, columns by '|'.</summary>
    public string Sql(string sql)
    {
        return Sqlite(Path.Combine(DataPath, "save.db"), sql);
    }

    public static string Sqlite(string file, string sql)
    {
        var info = new ProcessStartInfo("sqlite3", new[] { file, sql }) { RedirectStandardOutput = true, RedirectStandardError = true };
        using (var p = Process.Start(info))
        {
            var text = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
            p.WaitForExit();
            return text.Trim();
        }
    }

    public void Dispose()
    {
        Invoke("Quit");
        Engine("log", Console.Out);
    }

    private void Engine(string property, object value)
    {
        context.LoadFromAssemblyName(new AssemblyName("Stubs")).GetType("UnityEngine.Engine").GetProperty(property).SetValue(null, value);
    }
}
