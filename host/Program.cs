// The start: registers the scenes, loads the first one and reads one command a line from standard
// input, running the frame loop as the commands ask. See the README for the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Program
{
    public static int Main()
    {
        GameServer server = StartServer();
        Scenes.Start();
        // The first frames: the splash starts and loads "Main", whose objects then start.
        Player.Step();
        Player.Step();
        string line;
        while (!Player.QuitRequested && (line = System.Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            System.Console.WriteLine("> " + line);
            try
            {
                if (!Run(line)) break;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("! " + e.Message);
            }
        }
        if (Player.QuitRequested) System.Console.WriteLine("the game quit");
        PlayerPrefs.Save();
        server?.Stop();
        return 0;
    }

    /// <summary>
    /// Starts the game-server stand-in on 127.0.0.1, its players kept beside the player's data, and
    /// points the game at it through the setting GAME_SERVER_URL, unless that setting names a server.
    /// </summary>
    public static GameServer StartServer()
    {
        if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL"))) return null;
        GameServer server = GameServer.Start(0, System.IO.Path.Combine(Application.persistentDataPath, "server-accounts.json"));
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", new Uri(server.Url).GetLeftPart(UriPartial.Authority));
        return server;
    }

    /// <summary>Runs one command; false when it asks to quit.</summary>
    public static bool Run(string line)
    {
        List<string> words = Split(line);
        string arg = words.Count > 1 ? words[1] : null;
        switch (words[0])
        {
            case "wait":
                Player.Advance(float.Parse(arg ?? "1", CultureInfo.InvariantCulture));
                System.Console.WriteLine("game time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s");
                break;
            case "screen":
                System.Console.Write(ScreenText.Print());
                break;
            case "tap":
                EventSystem.Tap(Find(arg));
                Player.Step();
                break;
            case "swipe":
                List<GameObject> path = words.Skip(1).Select(Find).ToList();
                EventSystem.Press(path[0]);
                Player.Step();
                foreach (GameObject go in path.Skip(1))
                {
                    EventSystem.DragTo(go);
                    Player.Step();
                }
                EventSystem.Release();
                Player.Step();
                break;
            case "call":
            {
                Type type = StaticType(arg);
                if (type == null && (words.Count < 3 || !words[2].Contains('.'))) throw new ArgumentException("the game's classes have no public static method " + arg);
                object result = type != null ? Call(type, null, arg.Substring(arg.LastIndexOf('.') + 1), words.Skip(2).ToArray())
                    : Call(Find(arg), words[2], words.Skip(3).ToArray());
                if (result != null) System.Console.WriteLine("= " + Newtonsoft.Json.JsonConvert.SerializeObject(result));
                Player.Step();
                break;
            }
            case "back":
                Input.PressKey(KeyCode.Escape);
                Player.Step();
                break;
            case "gui":
                System.Console.WriteLine(string.Join(Environment.NewLine, GUI.DrawnButtons.Select(b => "[" + b + "]")));
                break;
            case "press":
                GUI.Press(string.Join(" ", words.Skip(1)));
                Player.Step();
                break;
            case "quit":
                // The app leaves the screen first, as a device pauses an app that is closed.
                Player.Pause(true);
                return false;
            default:
                System.Console.WriteLine("commands: wait S | screen | tap NAME | swipe NAME NAME... | call NAME Component.Method [ARGS] | call Class.Method [ARGS] | back | gui | press LABEL | quit");
                break;
        }
        return true;
    }

    private static List<string> Split(string line)
    {
        var words = new List<string>();
        bool quoted = false;
        var current = new System.Text.StringBuilder();
        foreach (char c in line + " ")
        {
            if (c == '"') quoted = !quoted;
            else if (c == ' ' && !quoted) { if (current.Length > 0) words.Add(current.ToString()); current.Clear(); }
            else current.Append(c);
        }
        return words;
    }

    /// <summary>
    /// An active object by name or by path from a root ("Root/Child/Name"); "NAME#N" is the N-th
    /// active object of that name in screen order; "tile:X,Y" is the board's tile at column X, row Y
    /// counted from the bottom left; "@X,Y" is the object under the screen point X,Y (pixels from
    /// the bottom left).
    /// </summary>
    public static GameObject Find(string name)
    {
        if (name.StartsWith("@"))
        {
            float[] point = name.Substring(1).Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            return EventSystem.ObjectAt(new Vector2(point[0], point[1])) ?? throw new ArgumentException("nothing at " + name.Substring(1));
        }
        if (name.StartsWith("tile:"))
        {
            int[] xy = name.Substring(5).Split(',').Select(int.Parse).ToArray();
            WB2TileController tile = UnityEngine.Object.FindObjectsOfType(typeof(WB2TileController)).Cast<WB2TileController>()
                .FirstOrDefault(t => !t.tileData.isRemovedFromBoard && t.tileData.x == xy[0] && t.tileData.y == xy[1]);
            return tile != null ? tile.gameObject : throw new ArgumentException("no tile at " + name.Substring(5));
        }
        int hash = name.LastIndexOf('#');
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out int n))
        {
            string plain = name.Substring(0, hash);
            GameObject nth = Player.Roots.SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject)
                .Where(o => o.name == plain).Skip(n - 1).FirstOrDefault();
            return nth ?? throw new ArgumentException("no active object " + name);
        }
        GameObject go = GameObject.Find(name);
        if (go == null) throw new ArgumentException("no active object named '" + name + "'");
        return go;
    }

    /// <summary>
    /// Calls a public method of a component, "Component.Method", or of what the component's public
    /// properties lead to, "Component.Property.Method"; left-out optional arguments take their
    /// defaults. Returns what the method returns.
    /// </summary>
    private static object Call(GameObject go, string componentAndMethod, string[] args)
    {
        string[] parts = componentAndMethod.Split('.');
        object target = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == parts[0])
            ?? throw new ArgumentException(go.name + " has no " + parts[0]);
        foreach (string property in parts.Skip(1).Take(parts.Length - 2))
        {
            target = target.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public)?.GetValue(target)
                ?? throw new ArgumentException(target.GetType().Name + " has no public " + property);
        }
        return Call(target.GetType(), target, parts[parts.Length - 1], args);
    }

    /// <summary>The game's class (src/) named by "Class.Method", for a static method; null when there is none.</summary>
    private static Type StaticType(string name)
    {
        int dot = name.LastIndexOf('.');
        return dot > 0 ? typeof(Spitfire).Assembly.GetType(name.Substring(0, dot)) : null;
    }

    /// <summary>
    /// Calls the public method on the target (null: a static method); an array or list argument is
    /// written with commas between its values ("CAT,DOG").
    /// </summary>
    private static object Call(Type type, object target, string name, string[] args)
    {
        MethodInfo method = type.GetMethods((target == null ? BindingFlags.Static : BindingFlags.Instance) | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == name && m.GetParameters().Length >= args.Length && m.GetParameters().Count(p => !p.IsOptional) <= args.Length)
            ?? throw new ArgumentException(type.Name + " has no public " + name + " taking " + args.Length + " arguments");
        object[] values = method.GetParameters().Select((p, i) => i < args.Length ? Value(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        return method.Invoke(target, values);
    }

    private static object Value(string text, Type type)
    {
        Type element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
        if (element == null) return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
        foreach (string item in text.Split(',')) list.Add(Convert.ChangeType(item, element, CultureInfo.InvariantCulture));
        if (!type.IsArray) return list;
        Array array = Array.CreateInstance(element, list.Count);
        list.CopyTo(array, 0);
        return array;
    }
}
