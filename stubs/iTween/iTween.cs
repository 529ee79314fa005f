// Replacement for the iTween tweening package: a tween sets its target value once its time has run on the frame
// clock (no in-between values are drawn). A new tween of the same kind on an object replaces the running one.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeInOutCirc }

    string kind;
    Hashtable args;
    float endTime;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[((string)args[i]).ToLowerInvariant()] = args[i + 1];
        return table;
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", args); }
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args); }

    static void Launch(GameObject target, string kind, Hashtable args)
    {
        foreach (var running in target.GetComponents<iTween>())
            if (running.kind == kind) Destroy(running);
        var tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        float delay = args.ContainsKey("delay") ? System.Convert.ToSingle(args["delay"]) : 0f;
        tween.endTime = Time.time + delay + (args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f);
    }

    void Update()
    {
        if (Time.time < endTime - 1e-5f) return;
        if (kind == "scale") transform.localScale = Target(transform.localScale, "scale");
        else if (args.ContainsKey("islocal") && (bool)args["islocal"]) transform.localPosition = Target(transform.localPosition, "position");
        else transform.position = Target(transform.position, "position");
        Destroy(this);
        enabled = false;
    }

    /// <summary>The whole vector given, or only the axes named "x", "y", "z".</summary>
    Vector3 Target(Vector3 current, string vectorKey)
    {
        if (args.ContainsKey(vectorKey)) return (Vector3)args[vectorKey];
        if (args.ContainsKey("x")) current.x = System.Convert.ToSingle(args["x"]);
        if (args.ContainsKey("y")) current.y = System.Convert.ToSingle(args["y"]);
        if (args.ContainsKey("z")) current.z = System.Convert.ToSingle(args["z"]);
        return current;
    }
}
