// The host: plays Unity's part for the game scripts. It builds the scenes (GarageBuilder, RaceBuilder),
// runs the frame loop and takes one command a line:
//
//   <path> <method> [arg]          tap: calls method on the object at path through SendMessage.
//                                  arg is an int if it parses as one, else a string (a string parameter
//                                  takes it as written, digits too); when the method takes
//                                  a GameObject, arg names the button: a path, or the name of a descendant
//                                  of the target (e.g. "Canvas commonClick BtnShop"); a number, bool
//                                  (true/false) or enum (name or number) parameter takes its own type; a
//                                  PointerEventData parameter needs no arg ("<toggle path> OnPointerClick").
//                                  A tap lands only where a user's could: the target and a button named by
//                                  arg are active, that button (Button or Toggle) is interactable, and no
//                                  active FullScreenMask is drawn over either; else one line says why and
//                                  nothing runs.
//   static <Type>.<Method> [arg]   calls a public static method (e.g. "static LocalDB.updateLoginReward false").
//   wait <seconds>                 runs the frame loop that long.
//   escape                         presses the Back key (Escape) for one frame.
//   scroll <path> <dx> <dy>        moves the content of the ScrollRect at path by (dx, dy), as a drag would.
//
// Paths are object names from the root joined by '/'; a name shared by siblings takes [n] (0-based among
// them), as the screen prints it; inactive objects are found too. An argument with spaces may be put in
// double quotes.
// After each command the loop runs 0.1 s, then the screen is printed: each active Text as "path: text".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
    static string dataPath;

    /// <summary>A fresh app start: clears all state, builds "Garage" and runs one frame.</summary>
    public static void Start(string dataPath = null)
    {
        string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        Host.dataPath = dataPath ?? Environment.GetEnvironmentVariable("GAME_DATA_PATH")
            ?? System.IO.Path.Combine(home, ".local/share/garage-game");
        EngineHost.Reset(Host.dataPath);
        EngineHost.ResetStatics(typeof(GarageScene).Assembly);
        EngineHost.RegisterScene("Garage", GarageBuilder.Build);
        EngineHost.DefaultScene = RaceBuilder.Build;
        EngineHost.LoadScene("Garage");
        EngineHost.RunFrames(1);
    }

    /// <summary>A second app start on the same saved data.</summary>
    public static void Restart()
    {
        PlayerPrefs.Save();
        Start(dataPath);
    }

    /// <summary>Each active Text as "path: text", one a line.</summary>
    public static string Screen()
    {
        var sb = new StringBuilder();
        foreach (GameObject go in EngineHost.AllObjects())
        {
            Text text = go.GetComponent<Text>();
            if (text != null && go.activeInHierarchy)
                sb.Append(PathOf(go.transform)).Append(": ").Append(text.text.Replace("\n", "\\n")).Append('\n');
        }
        return sb.ToString();
    }

    /// <summary>Runs one command (see the top of this file); returns the screen, or a one-line error.</summary>
    public static string Command(string line)
    {
        List<string> words = Split(line);
        if (words.Count == 0)
            return Screen();
        try
        {
            string error = Run(words);
            if (error != null)
                return "error: " + error + "\n";
        }
        catch (Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            return "error: " + e.GetType().Name + ": " + e.Message + "\n";
        }
        EngineHost.RunSeconds(0.1f);
        return Screen();
    }

    static string Run(List<string> w)
    {
        if (w[0] == "scroll")
            return Scroll(w);
        if (w.Count > 3)
            return "too many words (quote an argument that has spaces)";
        string arg = w.Count > 2 ? w[2] : null;
        switch (w[0])
        {
            case "wait":
                float seconds;
                if (w.Count != 2 || !float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    return "usage: wait <seconds>";
                EngineHost.RunSeconds(seconds);
                return null;
            case "escape":
                EngineHost.PressKey(KeyCode.Escape);
                EngineHost.RunFrames(1);
                return null;
            case "static":
                return w.Count < 2 ? "usage: static <Type>.<Method> [arg]" : CallStatic(w[1], arg);
        }
        if (w.Count < 2)
            return "unknown command: " + w[0];
        GameObject target = Find(w[0]);
        if (target == null)
            return "no object at " + w[0];
        string refused = Refused(target, false);
        if (refused != null)
            return refused;
        const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        MethodInfo method = target.GetComponents<MonoBehaviour>().SelectMany(c => c.GetType().GetMethods(any))
            .FirstOrDefault(m => m.Name == w[1] && m.GetParameters().Length <= 1);
        if (method == null)
            return "no method " + w[1] + " on " + w[0];
        ParameterInfo[] ps = method.GetParameters();
        if (ps.Length == 0)
        {
            target.SendMessage(w[1]);
            return null;
        }
        object value;
        string error = ArgumentFor(ps[0], arg, target, out value);
        if (error != null)
            return error;
        if (value is GameObject button && (refused = Refused(button, true)) != null)
            return refused;
        target.SendMessage(w[1], value);
        return null;
    }

    static string Scroll(List<string> w)
    {
        GameObject go = w.Count == 4 ? Find(w[1]) : null;
        ScrollRect rect = go == null ? null : go.GetComponent<ScrollRect>();
        float dx = 0, dy = 0;
        if (rect == null || !float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out dx)
            || !float.TryParse(w[3], NumberStyles.Float, CultureInfo.InvariantCulture, out dy))
            return "usage: scroll <ScrollRect path> <dx> <dy>";
        string refused = Refused(go, false);
        if (refused != null)
            return refused;
        Vector2 p = rect.content.anchoredPosition;
        rect.content.anchoredPosition = new Vector2(p.x + dx, p.y + dy);
        return null;
    }

    static string CallStatic(string name, string arg)
    {
        int dot = name.LastIndexOf('.');
        if (dot < 0)
            return "usage: static <Type>.<Method> [arg]";
        string typeName = name.Substring(0, dot), methodName = name.Substring(dot + 1);
        Type type = new[] { typeof(GarageScene).Assembly, typeof(EngineHost).Assembly }
            .SelectMany(a => a.GetTypes())
            .FirstOrDefault(t => t.FullName.Replace('+', '.') == typeName);
        if (type == null)
            return "no type " + typeName;
        int given = arg == null ? 0 : 1;
        MethodInfo method = type.GetMethods(BindingFlags.Static | BindingFlags.Public).FirstOrDefault(m =>
            m.Name == methodName && m.GetParameters().Length >= given && m.GetParameters().Skip(given).All(p => p.IsOptional));
        if (method == null)
            return "no static method " + name + " taking " + given + " argument(s)";
        ParameterInfo[] ps = method.GetParameters();
        object[] args = ps.Select(p => p.IsOptional ? p.DefaultValue : null).ToArray();
        if (given == 1)
        {
            string error = ArgumentFor(ps[0], arg, null, out args[0]);
            if (error != null)
                return error;
        }
        method.Invoke(null, args);
        return null;
    }

    /// <summary>
    /// The argument as the parameter wants it: new event data, the default of an optional parameter, a
    /// GameObject (path or descendant name), a number, bool or enum, the string for a string parameter,
    /// else an int if it reads as one, else the string.
    /// </summary>
    static string ArgumentFor(ParameterInfo p, string arg, GameObject target, out object value)
    {
        Type type = p.ParameterType;
        value = null;
        if (typeof(BaseEventData).IsAssignableFrom(type))
            value = new PointerEventData(EventSystem.current);
        else if (arg == null && p.IsOptional)
        {
            value = p.DefaultValue;
            return null;
        }
        else if (arg == null)
            return "missing argument (" + type.Name + ")";
        else if (type == typeof(GameObject))
            value = Find(arg) ?? (target == null ? null : Descendant(target.transform, arg));
        else if (type.IsPrimitive || type.IsEnum)
        {
            try
            {
                value = type.IsEnum ? Enum.Parse(type, arg) : System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
            }
        }
        else
            value = type != typeof(string) && int.TryParse(arg, out int i) ? i : arg;
        return value == null ? "cannot read \"" + arg + "\" as " + type.Name : null;
    }

    /// <summary>Why a tap on go would not land, or null.</summary>
    static string Refused(GameObject go, bool button)
    {
        string path = PathOf(go.transform);
        if (!go.activeInHierarchy)
            return "tap refused: " + path + " is not active";
        Selectable s = button ? (Selectable)go.GetComponent<Button>() ?? go.GetComponent<Toggle>() : null;
        if (s != null && !s.interactable)
            return "tap refused: " + path + " is not interactable";
        GameObject mask = EngineHost.AllObjects().FirstOrDefault(m =>
            m.activeInHierarchy && m.GetComponent<FullScreenMask>() != null && DrawnBefore(go.transform, m.transform));
        return mask == null ? null : "tap refused: " + path + " is under " + PathOf(mask.transform);
    }

    /// <summary>Whether a is drawn before b on b's canvas, so b covers it: a comes first in hierarchy order
    /// (b's ancestors do, its descendants do not).</summary>
    static bool DrawnBefore(Transform a, Transform b)
    {
        if (a.root != b.root)
            return false;
        List<Transform> order = new List<Transform>();
        PreOrder(b.root, order);
        return order.IndexOf(a) < order.IndexOf(b);
    }

    static void PreOrder(Transform t, List<Transform> order)
    {
        order.Add(t);
        for (int i = 0; i < t.childCount; i++)
            PreOrder(t.GetChild(i), order);
    }

    static GameObject Descendant(Transform t, string name)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            Transform c = t.GetChild(i);
            if (c.name == name)
                return c.gameObject;
            GameObject d = Descendant(c, name);
            if (d != null)
                return d;
        }
        return null;
    }

    /// <summary>EngineHost.FindPath, or the walk that reads "name[n]" segments.</summary>
    public static GameObject Find(string path)
    {
        if (!path.Contains('['))
            return EngineHost.FindPath(path);
        IEnumerable<Transform> level = EngineHost.AllObjects().Select(g => g.transform).Where(t => t.parent == null);
        Transform found = null;
        foreach (string segment in path.Split('/'))
        {
            string name = segment;
            int n = 0, open = segment.LastIndexOf('[');
            if (open > 0 && segment.EndsWith("]") && int.TryParse(segment.Substring(open + 1, segment.Length - open - 2), out n))
                name = segment.Substring(0, open);
            found = level.Where(t => t.name == name).Skip(n).FirstOrDefault();
            if (found == null)
                return null;
            level = Enumerable.Range(0, found.childCount).Select(found.GetChild);
        }
        return found.gameObject;
    }

    /// <summary>Names from the root, "[n]" after a name that siblings share.</summary>
    public static string PathOf(Transform t)
    {
        IEnumerable<Transform> siblings = t.parent == null
            ? EngineHost.AllObjects().Select(g => g.transform).Where(s => s.parent == null)
            : Enumerable.Range(0, t.parent.childCount).Select(t.parent.GetChild);
        List<Transform> same = siblings.Where(s => s.name == t.name).ToList();
        string name = same.Count > 1 ? t.name + "[" + same.IndexOf(t) + "]" : t.name;
        return t.parent == null ? name : PathOf(t.parent) + "/" + name;
    }

    static List<string> Split(string line)
    {
        var words = new List<string>();
        var word = new StringBuilder();
        bool quoted = false, any = false;
        foreach (char c in line.Trim())
        {
            if (c == '"')
            {
                quoted = !quoted;
                any = true;
            }
            else if (c == ' ' && !quoted)
            {
                if (any)
                    words.Add(word.ToString());
                word.Clear();
                any = false;
            }
            else
            {
                word.Append(c);
                any = true;
            }
        }
        if (any)
            words.Add(word.ToString());
        return words;
    }
}
