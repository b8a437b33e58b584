// Stand-in for the NGUI 2.x UI library, written for this project's callers only: the members they use.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>A drawn UI element: only its colour is kept, nothing is drawn.</summary>
public class UIWidget : MonoBehaviour
{
    [SerializeField] Color m_Color = Color.white;
    public Color color { get { return m_Color; } set { m_Color = value; } }
    public float alpha { get { return m_Color.a; } set { m_Color.a = value; } }
}

public class UILabel : UIWidget
{
    [SerializeField] string m_Text = "";
    public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
}

public class UISprite : UIWidget
{
    [SerializeField] UIAtlas m_Atlas;
    [SerializeField] string m_SpriteName = "";
    public UIAtlas atlas { get { return m_Atlas; } set { m_Atlas = value; } }
    public string spriteName { get { return m_SpriteName; } set { m_SpriteName = value; } }
}

public class UISlicedSprite : UISprite { }
public class UIFilledSprite : UISprite
{
    [SerializeField] float m_FillAmount = 1f;
    public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
}

public class UIAtlas : MonoBehaviour
{
    [Serializable]
    public class Sprite
    {
        public string name = "";
        public Rect outer;
    }

    public List<Sprite> spriteList = new List<Sprite>();

    /// <summary>The sprite of that name, or null.</summary>
    public Sprite GetSprite(string name)
    {
        return spriteList == null ? null : spriteList.FirstOrDefault(s => s != null && s.name == name);
    }
}

public class UITexture : UIWidget
{
    [SerializeField] Texture m_Texture;
    [SerializeField] Material m_Material;
    public Material material { get { return m_Material; } set { m_Material = value; } }

    /// <summary>The texture set here, else the material's.</summary>
    public Texture mainTexture
    {
        get { return m_Texture != null ? m_Texture : m_Material != null ? m_Material.mainTexture : null; }
        set { m_Texture = value; }
    }
}

public class UIPanel : MonoBehaviour
{
    /// <summary>Clip window in the panel's space: centre (x, y) and size (z, w).</summary>
    [SerializeField] Vector4 m_ClipRange;
    public Vector4 clipRange { get { return m_ClipRange; } set { m_ClipRange = value; } }
}

public class UIScrollBar : MonoBehaviour
{
    [SerializeField] float m_Value;
    /// <summary>0 at the start of the contents, 1 at the end. Nothing is moved when it is set.</summary>
    public float scrollValue { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
}

public class UIDraggablePanel : MonoBehaviour
{
    public UIScrollBar horizontalScrollBar, verticalScrollBar;
    Vector2 m_Min, m_Max;
    bool m_HasBounds;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }

    /// <summary>Sets each scroll bar from where the clip window sits between the start of the
    /// contents (left, top) and their end. The contents span where the active descendants sit.</summary>
    public void UpdateScrollbars(bool recalculateBounds)
    {
        var p = panel;
        if (p == null) { return; }
        if (recalculateBounds || !m_HasBounds) { CalculateBounds(); }
        var clip = p.clipRange;
        if (horizontalScrollBar != null)
        {
            horizontalScrollBar.scrollValue = Progress(clip.x - clip.z * 0.5f - m_Min.x, m_Max.x - m_Min.x, clip.z);
        }
        if (verticalScrollBar != null)
        {
            verticalScrollBar.scrollValue = Progress(m_Max.y - (clip.y + clip.w * 0.5f), m_Max.y - m_Min.y, clip.w);
        }
    }

    static float Progress(float offset, float content, float view)
    {
        float room = content - view;
        return room > 0f ? offset / room : 0f;
    }

    void CalculateBounds()
    {
        var points = new List<Vector3>();
        Collect(transform, points);
        var s = transform.lossyScale;
        var local = points.Select(w => w - transform.position)
            .Select(d => new Vector2(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y)).ToList();
        m_Min = local.Count == 0 ? Vector2.zero : new Vector2(local.Min(v => v.x), local.Min(v => v.y));
        m_Max = local.Count == 0 ? Vector2.zero : new Vector2(local.Max(v => v.x), local.Max(v => v.y));
        m_HasBounds = true;
    }

    static void Collect(Transform parent, List<Vector3> points)
    {
        foreach (Transform child in parent)
        {
            if (!child.gameObject.activeSelf) { continue; }
            points.Add(child.position);
            Collect(child, points);
        }
    }
}

public class UIDragPanelContents : MonoBehaviour { }

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public Arrangement arrangement;
    public float cellWidth = 200f, cellHeight = 200f;

    /// <summary>Lays the active direct children out in one line of cells, rightwards when Horizontal,
    /// downwards when Vertical.</summary>
    public void Reposition()
    {
        int along = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf) { continue; }
            bool horizontal = arrangement == Arrangement.Horizontal;
            child.localPosition = new Vector3(horizontal ? along * cellWidth : 0, horizontal ? 0 : -along * cellHeight, child.localPosition.z);
            along++;
        }
    }
}

public class UIInput : MonoBehaviour
{
    public UILabel label;
}

public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }
    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;

    /// <summary>Sends functionName to the target (or this object) with this object as the argument.</summary>
    void OnClick()
    {
        if (!enabled || trigger != Trigger.OnClick || string.IsNullOrEmpty(functionName)) { return; }
        (target != null ? target : gameObject).SendMessage(functionName, gameObject);
    }
}

/// <summary>Moves a factor between 0 (start) and 1 (end) over duration seconds and samples it.</summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }
    public Style style;
    public float duration = 1f;
    public GameObject eventReceiver;
    public string callWhenFinished;
    float m_Factor;
    int m_Direction = 1;

    /// <summary>Runs toward the end, or back toward the start when not forward.</summary>
    public void Play(bool forward)
    {
        m_Direction = forward ? 1 : -1;
        enabled = true;
    }

    protected void Restart()
    {
        m_Direction = 1;
        m_Factor = 0f;
        enabled = true;
    }

    void Update()
    {
        m_Factor += (duration > 0f ? Time.unscaledDeltaTime / duration : 1f) * m_Direction;
        if (style == Style.Loop)
        {
            m_Factor -= (float)Math.Floor(m_Factor);
        }
        else if (style == Style.PingPong)
        {
            if (m_Factor > 1f) { m_Factor = 2f - m_Factor; m_Direction = -1; }
            else if (m_Factor < 0f) { m_Factor = -m_Factor; m_Direction = 1; }
            m_Factor = Mathf.Clamp01(m_Factor);
        }
        else if (m_Direction > 0 ? m_Factor >= 1f : m_Factor <= 0f)
        {
            m_Factor = m_Direction > 0 ? 1f : 0f;
            Sample(m_Factor);
            enabled = false;
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) { eventReceiver.SendMessage(callWhenFinished, this); }
            return;
        }
        Sample(m_Factor);
    }

    protected abstract void Sample(float factor);
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;

    protected override void Sample(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }

    /// <summary>Tweens the object's local position from where it is to pos, from the start.</summary>
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        var tween = go.GetComponent<TweenPosition>();
        if (tween == null) { tween = go.AddComponent<TweenPosition>(); }
        tween.from = go.transform.localPosition;
        tween.to = pos;
        tween.duration = duration;
        tween.Restart();
        return tween;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;

    protected override void Sample(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
}

/// <summary>An animated alpha, applied to the widget on the same object.</summary>
public class AnimatedAlpha : MonoBehaviour
{
    public float alpha = 1f;

    void LateUpdate()
    {
        var widget = GetComponent<UIWidget>();
        if (widget != null) { widget.alpha = alpha; }
    }
}

public static class NGUITools
{
    /// <summary>A clone of the prefab under parent, at its origin with the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = (GameObject)Object.Instantiate(prefab);
        if (parent != null)
        {
            var t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) { go.SetActive(state); }
    }

    public static void SetActiveChildren(GameObject go, bool state)
    {
        if (go == null) { return; }
        foreach (Transform child in go.transform) { child.gameObject.SetActive(state); }
    }

    /// <summary>A GameObject leaves its parent at once, so a grid no longer counts it; it is removed at
    /// the end of the frame.</summary>
    public static void Destroy(Object obj)
    {
        if (obj == null) { return; }
        if (obj is GameObject go) { go.transform.parent = null; }
        Object.Destroy(obj);
    }
}
