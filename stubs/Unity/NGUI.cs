// Replacement for the NGUI widgets the scripts use (UIWidget, UILabel, UISprite, UITexture, UIPanel,
// UIInput, UIToggle, UIButton, UISlider, UICamera, UIEventListener, the tweens and NGUITools). Nothing is
// drawn; values, alpha, toggle groups and tweens behave as NGUI's do.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class UIRect : MonoBehaviour
{
    public virtual float alpha { get; set; } = 1f;
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;

    public override float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
    public int fontSize = 20;
}

public class UISprite : UIWidget
{
    public string spriteName = string.Empty;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIPanel : UIRect
{
}

public class UIInput : MonoBehaviour
{
    public string value = string.Empty;
    public string text { get { return value; } set { this.value = value; } }
}

public class UISlider : MonoBehaviour
{
    float current;
    public float value { get { return current; } set { current = Mathf.Clamp01(value); } }
}

/// <summary>A toggle; toggles of one group (not 0) are radio buttons unless optionCanBeNone.</summary>
public class UIToggle : MonoBehaviour
{
    static List<UIToggle> all = new List<UIToggle>();
    public int group;
    public bool optionCanBeNone;
    bool state;

    public UIToggle() { all.Add(this); }

    public bool value
    {
        get { return state; }
        set
        {
            if (!value && !optionCanBeNone && group != 0 && state) return;
            state = value;
            if (value && group != 0)
            {
                all.RemoveAll(t => !t);
                foreach (UIToggle t in all.ToArray())
                    if (t != this && t.group == group && t.state)
                    {
                        bool none = t.optionCanBeNone;
                        t.optionCanBeNone = true;
                        t.value = false;
                        t.optionCanBeNone = none;
                    }
            }
        }
    }

    void OnClick() { if (enabled) value = !value; }
}

public class UIButtonColor : MonoBehaviour
{
    public enum State { Normal, Hover, Pressed, Disabled }
    public State state { get; private set; }
    /// <summary>
    /// Only records the new state; NGUI's SetState also changes the widget's colour to the one set
    /// for that state, at once when instant is true.
    /// </summary>
    public void SetState(State s, bool instant) { state = s; }
}

public class UIButton : UIButtonColor
{
}

public class UICamera : MonoBehaviour
{
    /// <summary>The object under the finger: the UI background when a touch lands on the plan.</summary>
    public static GameObject selectedObject;
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick;

    void OnClick() { if (onClick != null) onClick(gameObject); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener l = go.GetComponent<UIEventListener>();
        return l ? l : go.AddComponent<UIEventListener>();
    }
}

public abstract class UITweener : MonoBehaviour
{
    public AnimationCurve animationCurve = new AnimationCurve();
    public float duration = 1f;
    public float delay;
    float startTime;

    protected abstract void OnUpdate(float factor);

    protected static T Begin<T>(GameObject go, float duration, float delay) where T : UITweener
    {
        T t = go.GetComponent<T>();
        if (!t) t = go.AddComponent<T>();
        t.duration = duration;
        t.delay = delay;
        t.startTime = Time.time;
        if (duration <= 0f && delay <= 0f)
        {
            t.OnUpdate(1f);
            t.enabled = false;
        }
        else t.enabled = true;
        return t;
    }

    void Update()
    {
        float f = duration > 0f ? (Time.time - startTime - delay) / duration : 1f;
        if (Time.time - startTime < delay) return;
        if (f >= 1f)
        {
            OnUpdate(1f);
            enabled = false;
        }
        else OnUpdate(animationCurve.Evaluate(Mathf.Clamp01(f)));
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    UIRect Target()
    {
        UIRect r = GetComponent<UIRect>();
        return r ? r : GetComponentInChildren<UIRect>();
    }

    protected override void OnUpdate(float f)
    {
        UIRect r = Target();
        if (r) r.alpha = Mathf.Lerp(from, to, f);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha) { return Begin(go, duration, alpha, 0f); }
    public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay)
    {
        UIRect r = go.GetComponent<UIRect>() ?? go.GetComponentInChildren<UIRect>();
        TweenAlpha t = go.GetComponent<TweenAlpha>() ?? go.AddComponent<TweenAlpha>();
        t.from = r ? r.alpha : 1f;
        t.to = alpha;
        return Begin<TweenAlpha>(go, duration, delay);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    protected override void OnUpdate(float f) { transform.localPosition = from + (to - from) * f; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition t = go.GetComponent<TweenPosition>() ?? go.AddComponent<TweenPosition>();
        t.from = go.transform.localPosition;
        t.to = pos;
        return Begin<TweenPosition>(go, duration, 0f);
    }
}

public class TweenRotation : UITweener
{
    public Quaternion from;
    public Quaternion to;
    protected override void OnUpdate(float f) { transform.localRotation = Quaternion.Slerp(from, to, f); }

    public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
    {
        TweenRotation t = go.GetComponent<TweenRotation>() ?? go.AddComponent<TweenRotation>();
        t.from = go.transform.localRotation;
        t.to = rot;
        return Begin<TweenRotation>(go, duration, 0f);
    }
}

public class TweenOrthoSize : UITweener
{
    public float from;
    public float to;
    protected override void OnUpdate(float f) { GetComponent<Camera>().orthographicSize = Mathf.Lerp(from, to, f); }

    public static TweenOrthoSize Begin(GameObject go, float duration, float to)
    {
        TweenOrthoSize t = go.GetComponent<TweenOrthoSize>() ?? go.AddComponent<TweenOrthoSize>();
        t.from = go.GetComponent<Camera>().orthographicSize;
        t.to = to;
        return Begin<TweenOrthoSize>(go, duration, 0f);
    }
}

public static class NGUITools
{
    /// <summary>
    /// Always returns true and lets a failed write throw, and null bytes throw as well; NGUI's Save
    /// returns false when the file cannot be created and deletes the file when bytes is null.
    /// </summary>
    public static bool Save(string fileName, byte[] bytes)
    {
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, fileName), bytes);
        return true;
    }

    public static byte[] Load(string fileName)
    {
        string path = Path.Combine(Application.persistentDataPath, fileName);
        return File.Exists(path) ? File.ReadAllBytes(path) : null;
    }
}
