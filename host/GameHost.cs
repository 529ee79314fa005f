// The engine's part of the game's start: the frame loop on a simulated clock, and the player's commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Firebase;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static class GameHost
{
    static string dataFolder;

    /// <summary>Starts the game at the splash scene: the servers from the data folder (or the seed), the scene table, one frame.</summary>
    public static void Start(string data = null, bool echo = true)
    {
        dataFolder = data;
        if (data == null) Backend.Reset();
        else Backend.Load(data);
        Restart(echo);
    }

    /// <summary>Starts the game again on the servers as they are, as a second session would: nobody signed in.</summary>
    public static void Restart(bool echo = true)
    {
        Engine.Reset();
        if (dataFolder != null) PlayerPrefs.LoadFrom(Path.Combine(dataFolder, "playerprefs.json"));
        StandInStore.Reset();
        UnityEngine.Advertisements.Advertisements.Reset();
        ProGifManager.Reset();
        GiphyManager.Reset();
        MobileMedia.SavedPaths.Clear();
        UniClipboard.SetText(string.Empty);
        Backend.Disconnect();
        Engine.EchoLog = echo;
        SceneTable.Register();
        Engine.Run(() => SceneManager.LoadScene("0SplashScene"));
        Frames(1);
    }

    /// <summary>Saves the servers' state and the device's PlayerPrefs to the data folder, as both are kept between sessions.</summary>
    public static void Quit()
    {
        if (dataFolder == null) return;
        Backend.Save(dataFolder);
        PlayerPrefs.SaveTo(Path.Combine(dataFolder, "playerprefs.json"));
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame();
    }

    public static void Wait(float seconds)
    {
        Frames(Math.Max(1, (int)Math.Ceiling(seconds / Time.frameDeltaTime - 1e-4)));
    }

    public static string PathOf(GameObject go)
    {
        var path = go.name;
        for (var t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
        return path;
    }

    /// <summary>The first active object with this path ("Root/Child/..."), in any loaded scene.</summary>
    public static GameObject Find(string path)
    {
        return Engine.AllObjects().FirstOrDefault(go => go.activeInHierarchy && PathOf(go) == path);
    }

    public static T Find<T>(string path) where T : Component
    {
        var go = Find(path);
        if (go == null) throw new ArgumentException("No active object at " + path);
        var component = go.GetComponent<T>();
        if (component == null) throw new ArgumentException(path + " has no " + typeof(T).Name);
        return component;
    }

    public static void Click(string path)
    {
        var button = Find<Button>(path);
        if (!button.interactable) Console.WriteLine("(" + path + " is not interactable)");
        Engine.Run(button.Press);
        Frames(1);
    }

    /// <summary>Types into the input field at PATH, moves the slider or scroll view there to the value typed, or
    /// sets the toggle there ("on" or "off").</summary>
    public static void Type(string path, string text)
    {
        var toggle = Find(path)?.GetComponent<Toggle>();
        if (toggle != null)
        {
            Engine.Run(() => toggle.isOn = text == "on");
            Frames(1);
            return;
        }
        var scroll = Find(path)?.GetComponent<ScrollRect>();
        if (scroll != null)
        {
            Engine.Run(() => scroll.verticalNormalizedPosition = float.Parse(text, CultureInfo.InvariantCulture));
            Frames(1);
            return;
        }
        var slider = Find(path)?.GetComponent<Slider>();
        if (slider != null)
        {
            Engine.Run(() => slider.value = float.Parse(text, CultureInfo.InvariantCulture));
            Frames(1);
            return;
        }
        var field = Find<InputField>(path);
        Engine.Run(() =>
        {
            field.text = text;
            field.onEndEdit.Invoke(text);
        });
        Frames(1);
    }

    public static void Key(string name)
    {
        var key = (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
        Engine.KeyDown(key);
        Frames(1);
        Engine.KeyUp(key);
        Frames(1);
    }

    public static void Load(string scene)
    {
        Engine.Run(() => SceneManager.LoadScene(scene));
        Frames(2);
    }

    /// <summary>The screen: each active object with a text, a field, a button, a toggle, a slider or a part-filled image.</summary>
    public static string Show(string prefix = null)
    {
        var text = new StringBuilder();
        text.AppendLine("scenes: " + string.Join(", ", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name)));
        foreach (var go in Engine.AllObjects().Where(o => o.activeInHierarchy))
        {
            var scale = go.transform.lossyScale;
            if (scale.x == 0f || scale.y == 0f) continue;
            var path = PathOf(go);
            if (prefix != null && !path.StartsWith(prefix, StringComparison.Ordinal)) continue;
            var parts = new StringBuilder();
            var field = go.GetComponent<InputField>();
            var label = go.GetComponent<Text>();
            var button = go.GetComponent<Button>();
            var toggle = go.GetComponent<Toggle>();
            var slider = go.GetComponent<Slider>();
            var image = go.GetComponent<Image>();
            var animator = go.GetComponent<Animator>();
            if (field != null) parts.Append(" [field \"" + field.text + "\"]");
            else if (label != null && label.text.Length > 0 && (go.transform.parent == null || go.transform.parent.GetComponent<InputField>() == null)) parts.Append(" \"" + label.text + "\"");
            if (button != null) parts.Append(button.interactable ? " [button]" : " [button, not interactable]");
            if (toggle != null) parts.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
            if (slider != null) parts.Append(" [slider " + slider.value.ToString("0.00", CultureInfo.InvariantCulture) + "]");
            if (image != null && image.fillAmount < 1f) parts.Append(" [fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) + "]");
            if (animator != null && animator.Played.Count > 0) parts.Append(" [playing " + animator.CurrentState() + "]");
            if (go.GetComponent<Rigidbody>() != null) parts.Append(" [at " + go.transform.position.ToString("F1") + "]");
            if (parts.Length > 0) text.AppendLine(path + parts);
        }
        foreach (var label in GUI.Labels) text.AppendLine("[gui] " + label);
        return text.ToString();
    }

    /// <summary>
    /// Where the pointer goes: the object at PATH, at its screen point or at the screen point X Y; on a room object
    /// the point is also the world point the pointer touches, at the object's depth.
    /// </summary>
    static (GameObject, Vector2, Vector3?) PointerAt(string path, string point)
    {
        var target = path == null ? Pointer.Target : Find(path);
        if (path != null && target == null) throw new ArgumentException("No active object at " + path);
        var xy = point.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        bool inRoom = target != null && target.GetComponentInParent<Canvas>() == null && Camera.main != null;
        if (xy.Length != 2)
            return (target, target == null ? (Vector2)Input.mousePosition : Pointer.ScreenPointOf(target), inRoom ? target.transform.position : (Vector3?)null);
        var screen = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
        Vector3? world = null;
        if (inRoom) world = Camera.main.ScreenToWorldPoint(new Vector3(screen.x, screen.y, target.transform.position.z - Camera.main.transform.position.z));
        return (target, screen, world);
    }

    public static void Down(string path, string point = "") { var (t, s, w) = PointerAt(path, point); Pointer.Down(t, s, w); Frames(1); }
    public static void Drag(string path, string point = "") { var (t, s, w) = PointerAt(path, point); Pointer.Drag(t, s, w); Frames(1); }
    public static void Up(string path = null, string point = "") { var (t, s, w) = PointerAt(path, point); Pointer.Up(t, s, w); Frames(1); }

    /// <summary>Two objects touch (a collision, or a trigger when either collider is one) until they part.</summary>
    public static void Touch(string a, string b) { Engine.Touch(FindOrThrow(a), FindOrThrow(b)); Frames(1); }
    public static void Part(string a, string b) { Engine.Separate(FindOrThrow(a), FindOrThrow(b)); Frames(1); }

    static GameObject FindOrThrow(string path)
    {
        var go = Find(path);
        if (go == null) throw new ArgumentException("No active object at " + path);
        return go;
    }
    public static void Tap(string path, string point = "")
    {
        Down(path, point);
        Up(path, point);
    }

    /// <summary>
    /// One command: click PATH | type PATH TEXT | key NAME | wait SECONDS | load SCENE | show [PREFIX] |
    /// down PATH [X Y] | drag PATH [X Y] | up [PATH [X Y]] | tap PATH [X Y] | touch PATH PATH | part PATH PATH |
    /// quit. Returns false on quit.
    /// </summary>
    public static bool Command(string line)
    {
        var words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        string verb = words[0].ToLowerInvariant(), first = words.Length > 1 ? words[1] : null, rest = words.Length > 2 ? words[2] : string.Empty;
        switch (verb)
        {
            case "down": Down(first, rest); break;
            case "drag": Drag(first, rest); break;
            case "up": Up(first, rest); break;
            case "tap": Tap(first, rest); break;
            case "touch": Touch(first, rest); break;
            case "part": Part(first, rest); break;
            case "click": Click(first); break;
            case "type": Type(first, rest); break;
            case "key": Key(first); break;
            case "wait": Wait(float.Parse(first, CultureInfo.InvariantCulture)); break;
            case "load": Load(first); break;
            case "show": Console.Write(Show(first)); break;
            case "quit": return false;
            default: throw new ArgumentException("Unknown command: " + verb);
        }
        return true;
    }
}
