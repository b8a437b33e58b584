// Stand-in for the iTween tweening library (the variant whose callbacks are delegates), written for this project's callers only.
using System;
using System.Collections;
using UnityEngine;

/// <summary>One tween on its target: linear over scaled time; at the end it applies the final value,
/// calls oncomplete and removes itself. A new move or scale stops an earlier one of the same kind.</summary>
public class iTween : MonoBehaviour
{
    enum Kind { Value, Move, Scale }
    Kind m_Kind;
    float m_Time, m_Elapsed;
    bool m_Local, m_Done;
    Color m_FromColor, m_ToColor;
    Vector3 m_From, m_To;
    Action<Color> m_OnUpdate, m_OnCompleteColor;
    Action m_OnComplete;

    /// <summary>Key, value pairs.</summary>
    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) { hash[args[i]] = args[i + 1]; }
        return hash;
    }

    /// <summary>"from", "to" (Color), "time", "onupdate" and "oncomplete" (Action&lt;Color&gt;).</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        var t = Add(target, Kind.Value, args);
        t.m_FromColor = (Color)args["from"];
        t.m_ToColor = (Color)args["to"];
        t.m_OnUpdate = args["onupdate"] as Action<Color>;
        t.m_OnCompleteColor = args["oncomplete"] as Action<Color>;
    }

    /// <summary>"position" (Vector3), "time", "islocal" and "oncomplete" (Action).</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        var t = Add(target, Kind.Move, args);
        t.m_Local = args["islocal"] is bool local && local;
        t.m_From = t.m_Local ? target.transform.localPosition : target.transform.position;
        t.m_To = (Vector3)args["position"];
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        var t = Add(target, Kind.Scale, Hash("time", time));
        t.m_From = target.transform.localScale;
        t.m_To = scale;
    }

    static iTween Add(GameObject target, Kind kind, Hashtable args)
    {
        if (kind != Kind.Value)
        {
            foreach (var other in target.GetComponents<iTween>())
            {
                if (other.m_Kind == kind) { other.m_Done = true; Destroy(other); }
            }
        }
        var t = target.AddComponent<iTween>();
        t.m_Kind = kind;
        t.m_Time = args["time"] == null ? 1f : Convert.ToSingle(args["time"]);
        t.m_OnComplete = args["oncomplete"] as Action;
        return t;
    }

    void Update()
    {
        if (m_Done) { return; }
        m_Elapsed += Time.deltaTime;
        float f = m_Time > 0f ? Mathf.Clamp01(m_Elapsed / m_Time) : 1f;
        var color = Color.Lerp(m_FromColor, m_ToColor, f);
        switch (m_Kind)
        {
            case Kind.Value: if (m_OnUpdate != null) { m_OnUpdate(color); } break;
            case Kind.Move:
                if (m_Local) { transform.localPosition = Vector3.Lerp(m_From, m_To, f); }
                else { transform.position = Vector3.Lerp(m_From, m_To, f); }
                break;
            case Kind.Scale: transform.localScale = Vector3.Lerp(m_From, m_To, f); break;
        }
        if (f < 1f) { return; }
        m_Done = true;
        Destroy(this);
        if (m_OnCompleteColor != null) { m_OnCompleteColor(color); }
        if (m_OnComplete != null) { m_OnComplete(); }
    }
}
