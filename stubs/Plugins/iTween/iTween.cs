// Stand-in for the iTween tweening library: hashtable-driven tweens over game time, messages sent by name.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInSine, easeOutSine, easeInOutSine, easeOutExpo }
	public enum LoopType { none, loop, pingPong }

	string kind;
	Hashtable args;
	object from, to;
	float time, delay, elapsed;
	bool started, stopped, islocal;
	LoopType loop;
	EaseType ease;
	Vector3 shakeBase;

	public static Hashtable Hash(params object[] pairs)
	{
		Hashtable h = new Hashtable();
		// An odd count silently drops the last item here, whereas iTween's Hash logs an error and
		// returns null.
		for (int i = 0; i + 1 < pairs.Length; i += 2)
			h[pairs[i]] = pairs[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value"); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, "fade"); }
	public static void ShakeScale(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Hash("amount", amount, "time", time), "shake");
	}

	public static void Pause(GameObject target) { foreach (iTween t in Running(target)) t.enabled = false; }
	public static void Resume(GameObject target) { foreach (iTween t in Running(target)) t.enabled = true; }
	public static void Stop(GameObject target) { foreach (iTween t in Running(target)) t.Kill(); }
	public static int Count(GameObject target) { return Running(target).Length; }

	static iTween[] Running(GameObject target)
	{
		if (target == null)
			return new iTween[0];
		return Array.FindAll(target.GetComponents<iTween>(), t => !t.stopped);
	}

	static void Launch(GameObject target, Hashtable given, string kind)
	{
		Hashtable a = new Hashtable();
		foreach (DictionaryEntry e in given)
			a[e.Key.ToString().ToLowerInvariant()] = e.Value;
		// A new move, scale, fade or shake replaces the one of the same kind already on the object.
		if (kind != "value")
			foreach (iTween old in Running(target))
				if (old.kind == kind)
					old.Kill();
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = a;
		// Time always advances by Time.deltaTime in this stub, and the ignoretimescale and speed
		// keys that iTween honours are never read.
		t.time = a.ContainsKey("time") ? Convert.ToSingle(a["time"]) : 1f;
		t.delay = a.ContainsKey("delay") ? Convert.ToSingle(a["delay"]) : 0f;
		t.islocal = a.ContainsKey("islocal") && (bool)a["islocal"];
		t.loop = a.ContainsKey("looptype") ? Parse<LoopType>(a["looptype"], LoopType.none) : LoopType.none;
		t.ease = kind == "shake" ? EaseType.linear : a.ContainsKey("easetype") ? Parse<EaseType>(a["easetype"], EaseType.easeOutExpo) : EaseType.easeOutExpo;
	}

	static T Parse<T>(object v, T fallback) where T : struct
	{
		if (v is T)
			return (T)v;
		T r;
		return Enum.TryParse<T>(v.ToString(), true, out r) ? r : fallback;
	}

	void Kill()
	{
		stopped = true;
		enabled = false;
		Destroy(this);
	}

	void Update()
	{
		if (stopped)
			return;
		if (delay > 0f)
		{
			delay -= Time.deltaTime;
			if (delay > 0f)
				return;
		}
		if (!started)
		{
			started = true;
			Begin();
			Send("onstart", null);
			if (stopped)
				return;
		}
		elapsed += Time.deltaTime;
		float p = time <= 0f ? 1f : Math.Min(1f, elapsed / time);
		Apply(p);
		if (p < 1f)
			return;
		if (loop == LoopType.none)
			Kill();
		else
		{
			elapsed = 0f;
			if (loop == LoopType.pingPong)
			{
				object f = from;
				from = to;
				to = f;
			}
		}
		Send("oncomplete", null);
	}

	/// Takes the start values when the tween starts (after its delay), as the object stands then.
	void Begin()
	{
		Transform tr = transform;
		switch (kind)
		{
		case "move":
			from = islocal ? tr.localPosition : tr.position;
			to = Target((Vector3)from, "position");
			break;
		case "scale":
			from = tr.localScale;
			to = Target(tr.localScale, "scale");
			break;
		case "value":
			from = args["from"];
			to = args["to"];
			break;
		case "fade":
			from = 1f;
			foreach (Renderer r in GetComponentsInChildren<Renderer>())
			{
				from = r.material.color.a;
				break;
			}
			to = args.ContainsKey("alpha") ? Convert.ToSingle(args["alpha"]) : 0f;
			break;
		case "shake":
			shakeBase = tr.localScale;
			break;
		}
	}

	Vector3 Target(Vector3 v, string whole)
	{
		// Only a Vector3 is taken whole here, whereas iTween also accepts a Transform for
		// position, which in this stub falls through to the x, y and z keys.
		if (args[whole] is Vector3)
			return (Vector3)args[whole];
		if (args.ContainsKey("x")) v.x = Convert.ToSingle(args["x"]);
		if (args.ContainsKey("y")) v.y = Convert.ToSingle(args["y"]);
		if (args.ContainsKey("z")) v.z = Convert.ToSingle(args["z"]);
		return v;
	}

	void Apply(float p)
	{
		float e = Ease(p);
		switch (kind)
		{
		case "move":
			Vector3 pos = Lerp((Vector3)from, (Vector3)to, e);
			if (islocal) transform.localPosition = pos; else transform.position = pos;
			break;
		case "scale":
			transform.localScale = Lerp((Vector3)from, (Vector3)to, e);
			break;
		case "value":
			Send("onupdate", Value(e));
			break;
		case "fade":
			float a = Convert.ToSingle(from) + (Convert.ToSingle(to) - Convert.ToSingle(from)) * e;
			foreach (Renderer r in GetComponentsInChildren<Renderer>())
			{
				Color c = r.material.color;
				c.a = a;
				r.material.color = c;
			}
			break;
		case "shake":
			Vector3 amount = (Vector3)args["amount"] * (1f - p);
			transform.localScale = p >= 1f ? shakeBase : shakeBase + new Vector3(
				UnityEngine.Random.Range(-amount.x, amount.x), UnityEngine.Random.Range(-amount.y, amount.y), UnityEngine.Random.Range(-amount.z, amount.z));
			break;
		}
	}

	object Value(float e)
	{
		if (from is Vector3)
			return Lerp((Vector3)from, (Vector3)to, e);
		double f = Convert.ToDouble(from), v = f + (Convert.ToDouble(to) - f) * e;
		if (from is int)
			return (int)Math.Round(v);
		return (float)v;
	}

	static Vector3 Lerp(Vector3 a, Vector3 b, float e)
	{
		return a + (b - a) * e;
	}

	float Ease(float p)
	{
		if (p >= 1f)
			return 1f;
		double h = Math.PI / 2;
		switch (ease)
		{
		case EaseType.linear: return p;
		case EaseType.easeInSine: return (float)(1 - Math.Cos(p * h));
		case EaseType.easeOutSine: return (float)Math.Sin(p * h);
		case EaseType.easeInOutSine: return (float)(1 - Math.Cos(p * Math.PI)) / 2f;
		default: return (float)(1 - Math.Pow(2, -10 * p));
		}
	}

	/// Sends the message named by args[key] to args[key + "target"] (default: this object), with the
	/// given value or else args[key + "params"].
	void Send(string key, object value)
	{
		string method = args[key] as string;
		if (string.IsNullOrEmpty(method))
			return;
		GameObject target = args[key + "target"] as GameObject;
		if (!args.ContainsKey(key + "target"))
			target = gameObject;
		if (target == null)
			return;
		object param = value ?? args[key + "params"];
		if (param != null)
			target.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
		else
			target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
	}
}
