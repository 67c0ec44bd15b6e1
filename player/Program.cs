/*
 * Drives the game's scripts from the console. Main reads options into static settings, the
 * constructor registers the scene builders, and Load builds one scene. RunInput then feeds typed
 * lines through Command. Each command is an iterator that is advanced once per frame, with Frame
 * called after every step, so a command lasting several frames (touch, wait) spreads over frames
 * while the engine keeps stepping. Frame steps the engine by a fixed time and prints panels that
 * just appeared. Find, Walk, PathOf and Describe share one naming scheme: a slash-separated path
 * where Name[n] is the nth sibling of that name, counting from zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: does the host's part of Unity's player. It loads a scene built in code, runs the player
/// loop and turns typed commands into a user's actions.
/// </summary>
public class Player
{
    /// <summary>
    /// When false, Frame skips its sleep, so frames run as fast as the machine allows while each
    /// still advances the engine by FrameTime.
    /// </summary>
    public bool RealTime = true;
    /// <summary>
    /// Last text printed per panel kind ("notice", "ask", "wait"), or null while that panel is
    /// hidden; Report compares against it so a panel prints once when it appears or its text
    /// changes, not on every frame.
    /// </summary>
    readonly Dictionary<string, string> shown = new Dictionary<string, string>();
    /// <summary>
    /// Every command result, error and panel report goes here, so callers can capture output by
    /// swapping the writer.
    /// </summary>
    public TextWriter Out = Console.Out;

    public static void Main(string[] args)
    {
        string scene = "Start";
        // Options that take a value read args[i + 1] and skip it with i++; a missing value becomes
        // the empty string.
        for (int i = 0; i < args.Length; i++)
        {
            string value = i + 1 < args.Length ? args[i + 1] : string.Empty;
            switch (args[i])
            {
                case "--scene": scene = value; i++; break;
                case "--platform": Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), value); i++; break;
                case "--embedded": Scenes.Settings.Embedded = true; break;
                case "--rangefinder": Scenes.Settings.RangeFinder = true; break;
                case "--url": Scenes.Settings.Url = value; i++; break;
                case "--data": Application.persistentDataPath = value; i++; break;
                case "--map":
                    // --map expects "host=replacement"; a value without '=' throws at pair[1].
                    string[] pair = value.Split('=');
                    WWW.HostMap[pair[0]] = pair[1];
                    i++;
                    break;
                case "--device-name": BluetoothLEHardwareInterface.DeviceName = value; i++; break;
                default:
                    // An unknown option ends the program before any scene loads.
                    Console.Error.WriteLine("unknown option " + args[i]);
                    return;
            }
        }
        // UTF-8 output so non-ASCII label text, such as the Chinese button names, prints intact.
        Console.OutputEncoding = Encoding.UTF8;
        Player player = new Player();
        player.Load(scene);
        // Blocks until input ends and the last command finishes, or the app quits.
        player.RunInput(Console.In);
    }

    public Player()
    {
        // Load looks scenes up by these names, so a --scene value must be one of them.
        Engine.Scenes["Start"] = Scenes.BuildStart;
        Engine.Scenes["Jigsaw"] = Scenes.BuildJigsaw;
        Resources.Folder = Path.Combine(AppContext.BaseDirectory, "Resources");
    }

    /// <summary>Plays a scene as Unity's editor plays the one it has open.</summary>
    public void Load(string scene)
    {
        Engine.Clear();
        Engine.BeginScene();
        Engine.Scenes[scene]();
        Engine.EndScene();
    }

    /// <summary>
    /// Seconds per frame from Application.targetFrameRate, 30 fps when it is zero or negative; at
    /// 60 it is 1/60 ≈ 0.0167 s.
    /// </summary>
    float FrameTime { get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30); } }

    public void Frame()
    {
        DateTime start = DateTime.UtcNow;
        Engine.Step(FrameTime);
        Report();
        if (RealTime)
        {
            // Sleeps only what is left of the frame: with FrameTime 0.0333 s and a 0.010 s step it
            // sleeps 0.0233 s; a step longer than FrameTime gets no sleep, so the run falls behind
            // real time rather than skipping engine steps.
            TimeSpan left = TimeSpan.FromSeconds(FrameTime) - (DateTime.UtcNow - start);
            if (left > TimeSpan.Zero) Thread.Sleep(left);
        }
    }

    /// <summary>Reads commands until the input ends and the last one is done, or the app quits.</summary>
    void RunInput(TextReader input)
    {
        // The queue is shared by the reader thread and this loop, so both touch it only under its
        // lock; ended turns true after the last line has been queued.
        Queue<string> lines = new Queue<string>();
        bool ended = false;
        // A separate thread reads input so a blocking ReadLine never stalls frames; IsBackground
        // lets the process exit while it still waits.
        Thread reader = new Thread(() =>
        {
            string l;
            while ((l = input.ReadLine()) != null) lock (lines) lines.Enqueue(l);
            ended = true;
        });
        reader.IsBackground = true;
        reader.Start();
        IEnumerator current = null;
        while (!Application.isQuitting)
        {
            // A new command is taken only after the previous one has finished, so commands run
            // strictly one after another; the loop stops only when the queue is empty and input
            // has ended.
            if (current == null)
                lock (lines)
                    if (lines.Count > 0) current = Command(lines.Dequeue());
                    else if (ended) break;
            // Advances the current command one step; it is dropped after its last step or on an
            // error. Frame runs even with no command, so the game keeps ticking while idle.
            if (current != null && !Guard(current)) current = null;
            Frame();
        }
    }

    /// <summary>
    /// Turns an exception from a command into an "error:" line, so a bad path or number ends only
    /// that command and not the loop.
    /// </summary>
    bool Guard(IEnumerator command)
    {
        try { return command.MoveNext(); }
        catch (Exception e) { Out.WriteLine("error: " + e.Message); return false; }
    }

    /// <summary>Runs one command to its end, a frame at a time, as fast as it goes.</summary>
    public void Do(string line)
    {
        // Unlike RunInput there is no Guard, so exceptions reach the caller; the last Frame lets
        // the engine run once more after the command's final step.
        IEnumerator c = Command(line);
        while (c.MoveNext()) Frame();
        Frame();
    }

    IEnumerator Command(string line)
    {
        // Everything after '#' is a comment; a blank line yields nothing and finishes at once.
        int hash = line.IndexOf('#');
        if (hash >= 0) line = line.Substring(0, hash);
        line = line.Trim();
        if (line.Length == 0) yield break;
        // Only the first word is split off; rest keeps its inner spaces, which send and type rely
        // on for their text.
        string[] words = line.Split(new[] { ' ' }, 2);
        string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
        switch (words[0])
        {
            case "send":
                {
                    // send <path> <method> [text]: the text may contain spaces; fewer than two
                    // words throws at p[1].
                    string[] p = rest.Split(new[] { ' ' }, 3);
                    Send(Find(p[0]), p[1], p.Length > 2 ? p[2] : null);
                    break;
                }
            case "toggle":
                Find(rest).SendMessage("OnClick");
                break;
            case "type":
                {
                    string[] p = rest.Split(new[] { ' ' }, 2);
                    Find(p[0]).GetComponent<UIInput>().value = p.Length > 1 ? p[1] : string.Empty;
                    break;
                }
            case "touch":
                {
                    // touch x,z x,z ...: plan coordinates in metres; the command lasts as many
                    // frames as Touch yields.
                    IEnumerator t = Touch(rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Point).ToList());
                    while (t.MoveNext()) yield return null;
                    break;
                }
            case "scroll":
                Input.Scroll(Number(rest));
                break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest));
                break;
            case "wait":
                // wait <seconds>: yields once per FrameTime, so "wait 1" at 30 fps lasts about 30
                // frames.
                for (float t = 0; t < Number(rest); t += FrameTime) yield return null;
                break;
            case "show":
                // With no path, lists every active root.
                Show(rest.Length > 0 ? Find(rest) : null);
                break;
            case "pause":
            case "resume":
                // Both words broadcast the same message, with true only for "pause".
                Engine.Broadcast("OnApplicationPause", words[0] == "pause");
                break;
            case "measure":
                BluetoothLEHardwareInterface.Measure(Number(rest));
                break;
            default:
                Out.WriteLine("unknown command " + words[0]);
                break;
        }
    }

    /// <summary>
    /// Invariant culture, so "1.5" parses as 1.5 whatever the machine's locale.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>
    /// "x,z" becomes a point on the ground plane y = 0; "2,-1.5" gives (2, 0, -1.5).
    /// </summary>
    static Vector3 Point(string s)
    {
        string[] p = s.Split(',');
        return new Vector3(Number(p[0]), 0, Number(p[1]));
    }

    /// <summary>GameObject.SendMessage, as NGUI's buttons and a host app reach the scripts.</summary>
    void Send(GameObject target, string method, string text)
    {
        // Converts the text to the parameter type of the first script method with that name and
        // one parameter. A GameObject parameter is resolved as a path, first under target and then
        // from the roots; other non-string types go through Convert.ChangeType, so "3" becomes int
        // 3. With no text, or no such method on any script, the raw string or null is sent.
        object arg = text;
        foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
        {
            MethodInfo m = mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (text == null ? 0 : 1));
            if (m == null || text == null) continue;
            Type type = m.GetParameters()[0].ParameterType;
            if (type == typeof(GameObject)) arg = Find(text, target.transform);
            else if (type != typeof(string)) arg = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            break;
        }
        target.SendMessage(method, arg);
    }

    /// <summary>One finger on the plan: down at the first point (metres), through the others, lifted.</summary>
    IEnumerator Touch(List<Vector3> points)
    {
        Camera cam = InputController.TheInput.WorldCamera;
        UICamera.selectedObject = InputController.TheInput.TheUI;
        // The finger moves on the screen: the points are placed where they are when it goes down,
        // so a view that pans or zooms under it does not move it.
        List<Vector3> screen = points.Select(cam.WorldToScreenPoint).ToList();
        // The first point only goes down. Each later point is reached in five equal moves, one per
        // frame, with deltaPosition the step since the previous frame. For two points A, B: Began
        // at A, then Moved at 20%, 40% … 100% of A→B, then Ended at B, which makes seven frames.
        Vector2 last = screen[0];
        Input.SetTouches(new UnityEngine.Touch { position = last, phase = TouchPhase.Began });
        yield return null;
        for (int i = 1; i < points.Count; i++)
            for (int s = 1; s <= 5; s++)
            {
                Vector2 p = Vector3.Lerp(screen[i - 1], screen[i], s / 5f);
                Input.SetTouches(new UnityEngine.Touch { position = p, deltaPosition = p - last, phase = TouchPhase.Moved });
                last = p;
                yield return null;
            }
        Input.SetTouches(new UnityEngine.Touch { position = last, phase = TouchPhase.Ended });
        yield return null;
        // After the Ended frame the touch list is emptied, so the finger is gone from the next
        // frame on.
        Input.SetTouches();
        UICamera.selectedObject = null;
    }

    /// <summary>An object by its path of names; "Name[2]" picks the third of that name.</summary>
    public static GameObject Find(string path, Transform from = null)
    {
        // Searches under from first, then from the roots, so a send argument can name a nearby
        // object or any object; failure throws, which Guard prints as an error.
        GameObject g = Walk(path, from);
        if (g == null && from != null) g = Walk(path, null);
        if (g == null) throw new ArgumentException("no object " + path);
        return g;
    }

    static GameObject Walk(string path, Transform from)
    {
        // Each segment looks among the children of the previous hit. "UI/ChartList/Chart[1]" is
        // the second Chart row under ChartList. A '[' at position 0 is not parsed, so the whole
        // part is used as the name.
        IEnumerable<Transform> level = from == null ? Engine.Roots.Select(r => r.transform) : from.Cast<Transform>();
        Transform hit = null;
        foreach (string part in path.Split('/'))
        {
            string name = part;
            int index = 0, open = part.IndexOf('[');
            if (open > 0)
            {
                name = part.Substring(0, open);
                // Takes the text between '[' and the last character, so "Chart[12]" gives 12.
                index = int.Parse(part.Substring(open + 1, part.Length - open - 2));
            }
            hit = level.Where(t => t.name == name).Skip(index).FirstOrDefault();
            if (hit == null) return null;
            level = hit.Cast<Transform>();
        }
        return hit ? hit.gameObject : null;
    }

    /// <summary>Every active object with what a person reads there.</summary>
    public void Show(GameObject under)
    {
        foreach (string line in Lines(under)) Out.WriteLine(line);
    }

    public List<string> Lines(GameObject under)
    {
        List<string> lines = new List<string>();
        // A given object is printed under its full path from PathOf; without one, every active
        // root is printed under its own name.
        if (under != null) Describe(under.transform, PathOf(under.transform), lines);
        else foreach (GameObject r in Engine.Roots) if (r.activeSelf) Describe(r.transform, r.name, lines);
        return lines;
    }

    /// <summary>
    /// Builds a path Find reads back. The index is added only where siblings share a name, so the
    /// third room name toggle becomes ".../AreaName/Name[2]", while a unique "ChartList" gets none.
    /// </summary>
    static string PathOf(Transform t)
    {
        string name = t.name;
        IEnumerable<Transform> siblings = t.parent == null ? Engine.Roots.Select(r => r.transform) : t.parent.Cast<Transform>();
        List<Transform> same = siblings.Where(s => s.name == t.name).ToList();
        if (same.Count > 1) name += "[" + same.IndexOf(t) + "]";
        return t.parent == null ? name : PathOf(t.parent) + "/" + name;
    }

    static void Describe(Transform t, string path, List<string> lines)
    {
        // Returning before the children hides an inactive object's whole subtree, as a user would
        // not see it.
        if (!t.gameObject.activeSelf) return;
        List<string> what = new List<string>();
        foreach (Component c in t.gameObject.GetComponents<Component>())
        {
            // Each readable component adds one entry in component order. An object with none
            // prints no line, but its children are still walked.
            if (c is UILabel l) what.Add("label \"" + l.text.Replace("\n", "\\n") + "\"");
            else if (c is UIInput i) what.Add("input \"" + i.value + "\"");
            else if (c is UIToggle g) what.Add(g.value ? "on" : "off");
            else if (c is TextMesh m) what.Add("text \"" + m.text + "\"");
            else if (c is UISprite sp && (sp.spriteName != string.Empty || sp.color.ToString() != Color.white.ToString())) what.Add("sprite \"" + sp.spriteName + "\" " + sp.color);
            else if (c is LineRenderer r)
            {
                List<string> pts = new List<string>();
                for (int n = 0; n < r.numPositions; n++)
                {
                    // Local points are turned into world ones, and only x and z are printed, with
                    // up to two decimals, because the plan lies on the ground plane: (1.234, 0, 5)
                    // prints "(1.23,5)".
                    Vector3 p = r.useWorldSpace ? r.GetPosition(n) : r.transform.TransformPoint(r.GetPosition(n));
                    pts.Add(string.Format(CultureInfo.InvariantCulture, "({0:0.##},{1:0.##})", p.x, p.z));
                }
                what.Add("line " + string.Join(" ", pts));
            }
        }
        if (what.Count > 0) lines.Add(path + ": " + string.Join(", ", what));
        List<Transform> children = t.Cast<Transform>().ToList();
        Dictionary<string, int> seen = new Dictionary<string, int>();
        foreach (Transform c in children)
        {
            // Uses the same rule as PathOf: brackets appear only when the name repeats, and seen
            // gives the running index among siblings of that name.
            int count = children.Count(x => x.name == c.name);
            seen.TryGetValue(c.name, out int n);
            seen[c.name] = n + 1;
            Describe(c, path + "/" + c.name + (count > 1 ? "[" + n + "]" : string.Empty), lines);
        }
    }

    /// <summary>Notices, questions and waits print when they appear.</summary>
    void Report()
    {
        // Each dialog is checked only while its static instance exists; scenes without it, such as
        // Start on Android, report nothing for it.
        if (NoticePanel.TheNoticeP) Report("notice", NoticePanel.TheNoticeP.OffsetPanel, NoticePanel.TheNoticeP.NoticeTitle, NoticePanel.TheNoticeP.NoticeText);
        if (AskPanel.TheAskP) Report("ask", AskPanel.TheAskP.OffsetPanel, AskPanel.TheAskP.AskTitle, AskPanel.TheAskP.AskText);
        if (WaitPanel.TheWaitP) Report("wait", WaitPanel.TheWaitP.OffsetPanel, WaitPanel.TheWaitP.WaitTitle, WaitPanel.TheWaitP.WaitText);
    }

    void Report(string kind, UIWidget panel, UILabel title, UILabel text)
    {
        // A panel counts as shown when it is active in the hierarchy and more than half faded in.
        // Newlines become spaces so one report stays on one line. Hiding resets shown to null, so
        // the same text printed again after a hide is reported anew.
        string now = panel && panel.gameObject.activeInHierarchy && panel.alpha > 0.5f ? title.text + " | " + text.text : null;
        shown.TryGetValue(kind, out string before);
        if (now != null && now != before) Out.WriteLine("[" + kind + "] " + now.Replace("\n", " "));
        shown[kind] = now;
    }
}
