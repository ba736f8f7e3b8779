using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the host's own code in a fresh load context (fresh statics) with its own
/// DATA_PATH, passes typed lines to it and reads its output, its objects and its save data. The
/// time service replacement answers on loopback unless a test turns it off.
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

    private static readonly Lazy<string> timeService = new Lazy<string>(() =>
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        TimeServer.Program.Start(port);
        return "http://127.0.0.1:" + port;
    });

    private readonly Context context = new Context();
    private readonly StringWriter output = new StringWriter();
    private readonly object player;
    private int read;

    public string DataPath { get; }

    public Game(string dataPath = null, bool withTimeService = true)
    {
        DataPath = dataPath ?? NewDataPath();
        Environment.SetEnvironmentVariable("DATA_PATH", DataPath);
        Environment.SetEnvironmentVariable("WWW_BASE_URL", withTimeService ? timeService.Value : null);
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

    /// <summary>
    /// A data folder whose save the game made on a first start, then changed by the SQL (and the
    /// PlayerPrefs lines added), as a player's earlier play would have.
    /// </summary>
    public static string Save(string sql, params string[] prefs)
    {
        string path;
        using (var first = new Game(null, false))
        {
            path = first.DataPath;
        }
        Sqlite(Path.Combine(path, "save.db"), sql);
        File.AppendAllLines(Path.Combine(path, "PlayerPrefs.txt"), prefs);
        return path;
    }

    /// <summary>
    /// A save that has seen the opening talk, at home after the start; what the start printed is
    /// part of the next Tap's output.
    /// </summary>
    public static Game AtHome(string sql = "", params string[] prefs)
    {
        var game = new Game(Save("update ESTATUS set StoryNo = 1, CharaName = 'Mia'; " + sql, prefs));
        game.Invoke("Tap", "ChangeSceneMain scnTitle scnHome");
        game.Invoke("Tap", "wait 2");
        return game;
    }

    /// <summary>PlayerPrefs line: every help already seen, so no first-visit help opens.</summary>
    public const string AllHelpSeen = "OpenTheDoor1_tutorial\ti\t510";

    /// <summary>SQL for the saved character (Atk 0: the battle goes on but kills nothing).</summary>
    public static string Chara(int level = 1, long atk = 20, long exp = 0)
    {
        return "insert into ECHARA (CharaCd, Level, Atk, Spd, Rate, Exp, TenseiCnt) values (1, " + level + ", " + atk + ", 10, 1, " + exp + ", 0); ";
    }

    /// <summary>SQL for one saved item row, every column given as the game writes them.</summary>
    public static string Item(int itemCd, int seqNo, int rareKbn = 1, int abilityKbn = 0, long ability = 0, int saleKbn = 0, int kasekiKbn = 0)
    {
        return string.Format("insert into EITEM (ItemCd, SeqNo, RareKbn, AbilityKbn1, Ability1, AbilityKbn2, Ability2, AbilityKbn3, Ability3, SaleKbn, KasekiKbn, GetDateTime) values ({0}, {1}, {2}, {3}, {4}, 0, 0, 0, 0, {5}, {6}, 20260101000000); ",
            itemCd, seqNo, rareKbn, abilityKbn, ability, saleKbn, kasekiKbn);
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

    /// <summary>
    /// Reads a member path from the n-th active component of a type, e.g.
    /// "HomeManager#1.objCommonControls.objInfo_Ads.activeSelf".
    /// </summary>
    public object Get(string path)
    {
        int dot = path.IndexOf('.');
        var target = path.Substring(0, dot).Split('#');
        int index = target.Length > 1 ? int.Parse(target[1]) : 1;
        var engine = context.LoadFromAssemblyName(new AssemblyName("Stubs")).GetType("UnityEngine.Engine");
        var component = ((IEnumerable)engine.GetProperty("behaviours").GetValue(null)).Cast<object>()
            .Where(c => c.GetType().Name == target[0]).ElementAt(index - 1);
        return Member(component, path.Substring(dot + 1));
    }

    /// <summary>Reads a dotted path of fields and properties, public or not.</summary>
    public static object Member(object obj, string path)
    {
        foreach (var name in path.Split('.'))
        {
            object next = null;
            for (var t = obj.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var field = t.GetField(name, flags);
                var property = t.GetProperty(name, flags);
                if (field != null || property != null)
                {
                    next = field != null ? field.GetValue(obj) : property.GetValue(obj);
                    break;
                }
            }
            obj = next;
        }
        return obj;
    }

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

    public string Prefs()
    {
        return File.ReadAllText(Path.Combine(DataPath, "PlayerPrefs.txt"));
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
    }
}
