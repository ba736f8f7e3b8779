// Stand-in for the iTween tween library: each call adds a tween to the target object that moves,
// scales or counts over game time and calls onupdate/oncomplete by name.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each tween is a component added by Launch with its argument keys lower-cased. Its Update waits
/// out the delay, takes the start from the transform on the first running frame and applies an
/// eased step each frame. When full time is reached it destroys itself and sends oncomplete.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        /// <summary>
        /// Only these two of iTween's ease types exist in this stub.
        /// </summary>
        spring,
    }

    private enum Kind { MoveTo, ScaleTo, ValueTo, PunchPosition, PunchScale, ShakeScale, ShakePosition }

    private Kind _Kind;
    private Dictionary<string, object> _Args;
    private float _Time;
    private float _Delay;
    private float _Elapsed;
    private bool _Begun;
    private bool _Done;
    private EaseType? _Ease;
    private Vector3 _Start;
    private Vector3 _End;
    private Vector3 _Amount;
    private float _From;
    private float _To;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        // A trailing argument of an odd count is dropped here, while iTween's Hash logs an error
        // and returns null for an odd count.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[((string)args[i]).ToLowerInvariant()] = args[i + 1];
        }
        return table;
    }

    /// <summary>Nothing to prepare here: tweens are made when they start.</summary>
    public static void Init(GameObject target) { }

    public static void Stop(GameObject target)
    {
        foreach (var tween in target.GetComponents(typeof(iTween)))
        {
            ((iTween)tween)._Done = true;
            Destroy(tween);
        }
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.MoveTo, args); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.ScaleTo, args); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, Kind.ValueTo, args); }
    public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, Kind.PunchPosition, args); }
    public static void PunchScale(GameObject target, Hashtable args) { Launch(target, Kind.PunchScale, args); }
    public static void ShakeScale(GameObject target, Hashtable args) { Launch(target, Kind.ShakeScale, args); }
    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, Kind.ShakePosition, args); }

    private static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween._Kind = kind;
        tween._Args = new Dictionary<string, object>();
        foreach (DictionaryEntry e in args)
        {
            tween._Args[((string)e.Key).ToLowerInvariant()] = e.Value;
        }
        tween._Time = tween.Number("time", 1f);
        tween._Delay = tween.Number("delay", 0f);
        tween._Ease = tween._Args.ContainsKey("easetype") ? (EaseType?)tween._Args["easetype"] : null;
    }

    private float Number(string key, float fallback)
    {
        object v;
        return _Args.TryGetValue(key, out v) ? Convert.ToSingle(v) : fallback;
    }

    private void Begin()
    {
        _Begun = true;
        bool isScale = _Kind == Kind.ScaleTo || _Kind == Kind.PunchScale || _Kind == Kind.ShakeScale;
        _Start = isScale ? transform.localScale : (_Kind == Kind.MoveTo ? transform.position : transform.localPosition);
        _End = _Args.ContainsKey("position") ? (Vector3)_Args["position"] : _Start;
        _End = new Vector3(Number("x", _End.x), Number("y", _End.y), Number("z", _End.z));
        _Amount = new Vector3(Number("x", 0f), Number("y", 0f), Number("z", 0f));
        _From = Number("from", 0f);
        _To = Number("to", 0f);
    }

    private float Ease(float t)
    {
        switch (_Ease)
        {
            case EaseType.linear:
                return t;
            case EaseType.spring:
                return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * (float)Math.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
            default:
                return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
        }
    }

    private void Update()
    {
        if (_Done)
        {
            return;
        }
        if (_Delay > 0f)
        {
            _Delay -= Time.deltaTime;
            if (_Delay > 0f)
            {
                return;
            }
        }
        if (!_Begun)
        {
            Begin();
        }
        _Elapsed += Time.deltaTime;
        float t = _Time <= 0f ? 1f : Mathf.Clamp01(_Elapsed / _Time);
        Apply(t);
        if (t >= 1f)
        {
            _Done = true;
            Destroy(this);
            Callback("oncomplete", null);
        }
    }

    private void Apply(float t)
    {
        float e = Ease(t);
        float fade = 1f - t;
        switch (_Kind)
        {
            case Kind.MoveTo:
                transform.position = _Start + (_End - _Start) * e;
                break;
            case Kind.ScaleTo:
                transform.localScale = _Start + (_End - _Start) * e;
                break;
            case Kind.ValueTo:
                Callback("onupdate", _From + (_To - _From) * e);
                break;
            case Kind.PunchPosition:
                transform.localPosition = _Start + _Amount * (Mathf.Sin(t * Mathf.PI * 4f) * fade);
                break;
            case Kind.PunchScale:
                transform.localScale = _Start + _Amount * (Mathf.Sin(t * Mathf.PI * 4f) * fade);
                break;
            case Kind.ShakeScale:
                transform.localScale = t >= 1f ? _Start : _Start + Vector3.Scale(_Amount, RandomUnit()) * fade;
                break;
            case Kind.ShakePosition:
                transform.localPosition = t >= 1f ? _Start : _Start + Vector3.Scale(_Amount, RandomUnit()) * fade;
                break;
        }
    }

    private static Vector3 RandomUnit()
    {
        return new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
    }

    private void Callback(string key, object value)
    {
        object name;
        if (!_Args.TryGetValue(key, out name))
        {
            return;
        }
        object target;
        var go = _Args.TryGetValue(key + "target", out target) ? (GameObject)target : gameObject;
        if (go != null)
        {
            go.SendMessage((string)name, value, SendMessageOptions.DontRequireReceiver);
        }
    }
}
