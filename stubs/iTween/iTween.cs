// Stand-in for iTween: ValueTo moves a value from "from" to "to" over "time" and sends it to the
// "onupdate" method by name each frame; ShakeRotation shakes an object's rotation and restores it.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    object from, to;
    float time = 1, elapsed;
    string onupdate, oncomplete, looptype = "none";
    GameObject onupdatetarget, oncompletetarget;
    Vector3 shakeAmount, shakeOrigin;
    bool shake, stopped;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        // Unlike iTween, which logs an error and returns null for an odd argument count, this stub
        // quietly drops the last unpaired argument and still returns the table.
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween.from = args["from"];
        tween.to = args["to"];
        if (args["time"] != null) tween.time = System.Convert.ToSingle(args["time"]);
        tween.onupdate = args["onupdate"] as string;
        tween.oncomplete = args["oncomplete"] as string;
        tween.onupdatetarget = args["onupdatetarget"] as GameObject ?? target;
        tween.oncompletetarget = args["oncompletetarget"] as GameObject ?? target;
        tween.looptype = args["looptype"] as string ?? "none";
    }

    public static void ShakeRotation(GameObject target, Vector3 amount, float time)
    {
        var tween = target.AddComponent<iTween>();
        tween.shake = true;
        tween.shakeAmount = amount;
        tween.shakeOrigin = target.transform.localEulerAngles;
        tween.time = time;
    }

    public static void Stop(GameObject target)
    {
        foreach (var tween in target.GetComponents<iTween>())
        {
            tween.stopped = true;
            if (tween.shake) target.transform.localEulerAngles = tween.shakeOrigin;
            Destroy(tween);
        }
    }

    void Update()
    {
        if (stopped) return;
        elapsed += Time.deltaTime;
        bool finished = looptype == "none" && elapsed >= time;
        float t = finished ? 1 : (elapsed % time) / time;
        if (looptype == "pingpong" && ((int)(elapsed / time)) % 2 == 1) t = 1 - t;
        if (shake)
        {
            float f = 1 - t;
            transform.localEulerAngles = finished ? shakeOrigin : shakeOrigin + new Vector3(
                Random.Range(-shakeAmount.x, shakeAmount.x) * f, Random.Range(-shakeAmount.y, shakeAmount.y) * f,
                Random.Range(-shakeAmount.z, shakeAmount.z) * f);
        }
        else if (!string.IsNullOrEmpty(onupdate)) onupdatetarget.SendMessage(onupdate, Lerp(t));
        if (!finished) return;
        stopped = true;
        if (!string.IsNullOrEmpty(oncomplete)) oncompletetarget.SendMessage(oncomplete);
        Destroy(this);
    }

    object Lerp(float t)
    {
        switch (from)
        {
            case Vector2 a: return (Vector2)Vector3.Lerp(a, (Vector2)to, t);
            case Vector3 a: return Vector3.Lerp(a, (Vector3)to, t);
            case Color a: return Color.Lerp(a, (Color)to, t);
            default: return System.Convert.ToSingle(from) + (System.Convert.ToSingle(to) - System.Convert.ToSingle(from)) * t;
        }
    }
}
