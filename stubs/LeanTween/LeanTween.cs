// Stand-in for the LeanTween tweening library: moves and rotations over game time, driven by the engine stand-in's frames.
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad }

public class LTDescr
{
	internal GameObject go;
	internal Vector3 from, to;
	internal bool rotate, px, py, pz, pingPong;
	internal float duration;
	internal double start;
	internal int repeat = -1;
	internal LeanTweenType ease = LeanTweenType.linear;

	public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
	public LTDescr setLoopPingPong() { pingPong = true; return this; }
	public LTDescr setRepeat(int repeat) { this.repeat = repeat; return this; }

	internal float Eased(float t)
	{
		switch (ease)
		{
			case LeanTweenType.easeOutQuad: return -t * (t - 2);
			case LeanTweenType.easeInQuad: return t * t;
			case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
			default: return t;
		}
	}

	internal void Apply(float t)
	{
		Transform tr = go.transform;
		Vector3 v = from + (to - from) * Eased(t);
		Vector3 cur = rotate ? tr.eulerAngles : tr.position;
		Vector3 next = new Vector3(px ? v.x : cur.x, py ? v.y : cur.y, pz ? v.z : cur.z);
		if (rotate) tr.eulerAngles = next;
		else tr.position = next;
	}
}

public static class LeanTween
{
	static List<LTDescr> tweens = new List<LTDescr>();

	/// <summary>
	/// Does nothing here, unlike LeanTween's init, which sets up its tween storage and updater
	/// object.
	/// </summary>
	public static void init() { }

	static LTDescr Add(GameObject go, Vector3 to, float time, bool rotate, bool x, bool y, bool z)
	{
		LTDescr d = new LTDescr { go = go, to = to, duration = time, rotate = rotate, px = x, py = y, pz = z, start = UnityEngine.Engine.time };
		d.from = rotate ? go.transform.eulerAngles : go.transform.position;
		tweens.Add(d);
		return d;
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time) { return Add(gameObject, to, time, false, true, true, true); }
	public static LTDescr moveX(GameObject gameObject, float to, float time) { return Add(gameObject, new Vector3(to, 0, 0), time, false, true, false, false); }
	public static LTDescr moveY(GameObject gameObject, float to, float time) { return Add(gameObject, new Vector3(0, to, 0), time, false, false, true, false); }
	public static LTDescr rotate(GameObject gameObject, Vector3 to, float time) { return Add(gameObject, to, time, true, true, true, true); }
	public static LTDescr rotateZ(GameObject gameObject, float to, float time) { return Add(gameObject, new Vector3(0, 0, to), time, true, false, false, true); }

	public static void cancel(GameObject gameObject) { tweens.RemoveAll(d => ReferenceEquals(d.go, gameObject)); }

	public static bool isTweening(GameObject gameObject)
	{
		foreach (LTDescr d in tweens) if (ReferenceEquals(d.go, gameObject)) return true;
		return false;
	}

	internal static void Clear() { tweens.Clear(); }

	internal static void Tick()
	{
		double now = UnityEngine.Engine.time;
		foreach (LTDescr d in tweens.ToArray())
		{
			if (d.go == null) { tweens.Remove(d); continue; }
			float t = d.duration <= 0 ? 1 : (float)((now - d.start) / d.duration);
			if (t < 1 - 1e-4f) { d.Apply(t); continue; }
			d.Apply(1);
			if (!d.pingPong || d.repeat == 1) { tweens.Remove(d); continue; }
			Vector3 back = d.from;
			d.from = d.to;
			d.to = back;
			d.start += d.duration;
			if (d.repeat > 1) d.repeat--;
		}
	}
}
