// Stand-in for the iTween plug-in (iTween.Hash, ShakePosition, ScaleAdd), written from the game's calls.
// Each call adds an iTween component to the target; it moves the transform in Update over "time"
// seconds, after "delay" seconds, and then removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    enum Kind { Shake, ScaleAdd }

    Kind kind;
    Vector3 amount;
    float time;
    float delay;
    float elapsed;
    bool running;
    Vector3 start;

    /// <summary>Key/value pairs into a Hashtable: Hash("amount", v, "time", 1f).</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Shakes the position by up to "amount" each way, fading out, and puts it back at the end.</summary>
    public static void ShakePosition(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Shake);
    }

    /// <summary>Adds "amount" to the local scale, evenly over "time".</summary>
    public static void ScaleAdd(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.ScaleAdd);
    }

    static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.amount = args.ContainsKey("amount") ? (Vector3)args["amount"] : Vector3.zero;
        tween.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
    }

    void Update()
    {
        if (delay > 0f)
        {
            delay -= Time.deltaTime;
            return;
        }
        if (!running)
        {
            running = true;
            start = kind == Kind.Shake ? transform.localPosition : transform.localScale;
        }

        elapsed += Time.deltaTime;
        float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        if (kind == Kind.Shake)
        {
            float fade = 1f - t;
            transform.localPosition = start + new Vector3(
                UnityEngine.Random.Range(-amount.x, amount.x) * fade,
                UnityEngine.Random.Range(-amount.y, amount.y) * fade,
                UnityEngine.Random.Range(-amount.z, amount.z) * fade);
        }
        else
        {
            transform.localScale = start + amount * t;
        }

        if (t >= 1f)
        {
            if (kind == Kind.Shake) transform.localPosition = start;
            Destroy(this);
        }
    }
}
