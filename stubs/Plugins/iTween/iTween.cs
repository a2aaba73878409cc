// Stand-in for the iTween plugin: each tween is a component on its target that eases a value or the transform over the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Holds only some of iTween's ease types, so their int values differ from the library's, and a
	/// cast from a number picks a different curve.
	/// </summary>
	public enum EaseType
	{
		easeInQuad,
		easeOutQuad,
		easeInOutQuad,
		easeOutCubic,
		easeInOutCubic,
		easeInOutQuart,
		easeInSine,
		easeInOutSine,
		easeInExpo,
		easeOutExpo,
		easeInOutExpo,
		easeOutBack,
		linear,
		spring
	}

	enum Kind { Value, Move, Scale, Rotate, ShakePosition, ShakeRotation, Color, Fade }

	Kind m_Kind;
	Hashtable m_Args = new Hashtable();
	string m_Name;
	EaseType m_Ease = EaseType.easeOutExpo;
	float m_Time = 1f;
	float m_Speed;
	float m_Delay;
	float m_Clock;
	bool m_Unscaled;
	bool m_Local;
	bool m_Begun;
	bool m_Stopped;
	bool m_Reverse;
	string m_Loop = "none";
	Type m_ValueType = typeof(float);
	float[] m_From;
	float[] m_To;
	float[] m_Now;
	Vector3[] m_Path;
	Material[] m_Materials;

	// ---- launching ----

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		// An odd last argument is dropped without a word here, while iTween logs an error and
		// returns null.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Value);
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Move);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Scale);
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		Launch(target, Hash("scale", scale, "time", time), Kind.Scale);
	}

	// Jumps to the given scale at once and tweens back to the current one.
	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		Hashtable table = Lower(args);
		Vector3 end = target.transform.localScale;
		target.transform.localScale = Target(table, "scale", end);
		table.Remove("x");
		table.Remove("y");
		table.Remove("z");
		table["scale"] = end;
		Launch(target, table, Kind.Scale);
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Rotate);
	}

	public static void ShakePosition(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.ShakePosition);
	}

	public static void ShakeRotation(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.ShakeRotation);
	}

	public static void ColorTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Color);
	}

	public static void FadeTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Fade);
	}

	// ---- stopping: the tweens end at once, without oncomplete ----

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.Halt();
		}
	}

	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (tween.m_Name == name)
			{
				tween.Halt();
			}
		}
	}

	void Halt()
	{
		m_Stopped = true;
		DestroyImmediate(this);
	}

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		// Tweens already on the target keep running, while iTween's conflict check stops an older
		// tween of the same type.
		iTween tween = target.AddComponent<iTween>();
		tween.Setup(Lower(args), kind);
	}

	void Setup(Hashtable args, Kind kind)
	{
		m_Kind = kind;
		m_Args = args;
		m_Name = args["name"] as string;
		if (args.Contains("time"))
		{
			m_Time = Number(args["time"]);
		}
		if (args.Contains("speed"))
		{
			m_Speed = Number(args["speed"]);
		}
		if (args.Contains("delay"))
		{
			m_Delay = Number(args["delay"]);
		}
		// An easetype given as a string is ignored and easeOutExpo stays, unlike iTween, which
		// also parses the name.
		if (args["easetype"] is EaseType)
		{
			m_Ease = (EaseType)args["easetype"];
		}
		if (args["looptype"] != null)
		{
			m_Loop = args["looptype"].ToString().ToLowerInvariant();
		}
		m_Unscaled = Flag(args, "ignoretimescale");
		m_Local = Flag(args, "islocal");
	}

	// ---- frames ----

	void Update()
	{
		if (m_Stopped)
		{
			return;
		}
		m_Clock += m_Unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
		if (m_Clock < m_Delay)
		{
			return;
		}
		if (!m_Begun)
		{
			Begin();
			if (m_Stopped)
			{
				return;
			}
		}
		float t = m_Time > 0f ? (m_Clock - m_Delay) / m_Time : 1f;
		if (t < 1f)
		{
			Step(m_Reverse ? 1f - t : t);
			return;
		}
		if (m_Loop == "loop" || m_Loop == "pingpong")
		{
			Step(m_Reverse ? 0f : 1f);
			m_Clock = m_Time > 0f ? m_Delay + (m_Clock - m_Delay) % m_Time : m_Delay;
			if (m_Loop == "pingpong")
			{
				m_Reverse = !m_Reverse;
			}
			return;
		}
		Step(1f);
		if (m_Stopped)
		{
			return;
		}
		m_Stopped = true;
		Callback("oncomplete", m_Args["oncompleteparams"]);
		Destroy(this);
	}

	void Begin()
	{
		m_Begun = true;
		Transform t = transform;
		switch (m_Kind)
		{
			case Kind.Value:
				object from = m_Args["from"];
				object to = m_Args["to"];
				m_ValueType = IsNumber(from) ? (IsNumber(to) ? typeof(float) : to.GetType()) : from.GetType();
				m_From = Floats(from);
				m_To = Floats(to);
				break;
			case Kind.Move:
				Vector3 position = m_Local ? t.localPosition : t.position;
				// Move keys such as orienttopath and looktarget are not read here.
				Vector3[] path = m_Args["path"] as Vector3[];
				if (path != null && path.Length > 0)
				{
					bool fromHere = !m_Args.Contains("movetopath") || Flag(m_Args, "movetopath");
					m_Path = new Vector3[path.Length + (fromHere ? 1 : 0)];
					if (fromHere)
					{
						m_Path[0] = position;
					}
					path.CopyTo(m_Path, fromHere ? 1 : 0);
					m_From = Floats(m_Path[0]);
					m_To = Floats(m_Path[m_Path.Length - 1]);
				}
				else
				{
					m_From = Floats(position);
					m_To = Floats(Target(m_Args, "position", position));
				}
				break;
			case Kind.Scale:
				m_From = Floats(t.localScale);
				m_To = Floats(Target(m_Args, "scale", t.localScale));
				break;
			case Kind.Rotate:
				Vector3 angles = m_Local ? t.localEulerAngles : t.eulerAngles;
				m_From = Floats(angles);
				// The end angles are used as given, so a turn from 350 to 10 goes the long way
				// through 180, while iTween first moves each end angle to within half a turn of
				// the start so that the turn is the short one.
				m_To = Floats(Target(m_Args, "rotation", angles));
				break;
			case Kind.ShakePosition:
				m_From = Floats(m_Local ? t.localPosition : t.position);
				m_To = Floats(Target(m_Args, "amount", Vector3.zero));
				break;
			case Kind.ShakeRotation:
				m_From = Floats(m_Local ? t.localEulerAngles : t.eulerAngles);
				m_To = Floats(Target(m_Args, "amount", Vector3.zero));
				break;
			default:
				BeginColor();
				break;
		}
		m_Now = new float[m_From.Length];
		if (m_Speed > 0f)
		{
			m_Time = Length() / m_Speed;
		}
		Callback("onstart", m_Args["onstartparams"]);
	}

	// Every material of the renderers on the object and below it, each from its own colour.
	void BeginColor()
	{
		List<Material> materials = new List<Material>();
		// Only the renderers' material colours are set, and iTween's includechildren, r, g, b, a
		// and amount keys are not read, so children are always tinted.
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			foreach (Material m in r.materials)
			{
				if (m != null)
				{
					materials.Add(m);
				}
			}
		}
		m_Materials = materials.ToArray();
		m_From = new float[m_Materials.Length * 4];
		m_To = new float[m_From.Length];
		for (int i = 0; i < m_Materials.Length; i++)
		{
			Color start = m_Materials[i].color;
			Color end = start;
			if (m_Kind == Kind.Color && m_Args["color"] is Color)
			{
				end = (Color)m_Args["color"];
			}
			if (m_Args.Contains("alpha"))
			{
				end.a = Number(m_Args["alpha"]);
			}
			Floats(start).CopyTo(m_From, i * 4);
			Floats(end).CopyTo(m_To, i * 4);
		}
	}

	float Length()
	{
		if (m_Path != null)
		{
			float sum = 0f;
			for (int i = 1; i < m_Path.Length; i++)
			{
				sum += Vector3.Distance(m_Path[i - 1], m_Path[i]);
			}
			return sum;
		}
		float squares = 0f;
		for (int i = 0; i < m_From.Length; i++)
		{
			squares += (m_To[i] - m_From[i]) * (m_To[i] - m_From[i]);
		}
		return Mathf.Sqrt(squares);
	}

	// Puts the tween at fraction p (0..1) of its run and sends onupdate.
	void Step(float p)
	{
		float e = Ease(m_Ease, p);
		for (int i = 0; i < m_From.Length; i++)
		{
			m_Now[i] = m_From[i] + (m_To[i] - m_From[i]) * e;
		}
		Transform t = transform;
		switch (m_Kind)
		{
			case Kind.Move:
				Vector3 position = m_Path != null ? PathPoint(m_Path, Mathf.Clamp01(e)) : ToVector3(m_Now);
				if (m_Local)
				{
					t.localPosition = position;
				}
				else
				{
					t.position = position;
				}
				break;
			case Kind.Scale:
				t.localScale = ToVector3(m_Now);
				break;
			case Kind.Rotate:
				SetAngles(t, ToVector3(m_Now));
				break;
			case Kind.ShakePosition:
				Vector3 shaken = ToVector3(m_From) + Shake(1f - e);
				if (m_Local)
				{
					t.localPosition = shaken;
				}
				else
				{
					t.position = shaken;
				}
				break;
			case Kind.ShakeRotation:
				SetAngles(t, ToVector3(m_From) + Shake(1f - e));
				break;
			case Kind.Color:
			case Kind.Fade:
				for (int i = 0; i < m_Materials.Length; i++)
				{
					m_Materials[i].color = new Color(m_Now[i * 4], m_Now[i * 4 + 1], m_Now[i * 4 + 2], m_Now[i * 4 + 3]);
				}
				break;
		}
		Callback("onupdate", m_Kind == Kind.Value ? Value(m_Now) : m_Args["onupdateparams"]);
	}

	void SetAngles(Transform t, Vector3 angles)
	{
		if (m_Local)
		{
			t.localEulerAngles = angles;
		}
		else
		{
			t.eulerAngles = angles;
		}
	}

	// A random offset within the amount, scaled down as the shake dies out.
	Vector3 Shake(float strength)
	{
		Vector3 amount = ToVector3(m_To) * Mathf.Max(0f, strength);
		return new Vector3(UnityEngine.Random.Range(-amount.x, amount.x), UnityEngine.Random.Range(-amount.y, amount.y), UnityEngine.Random.Range(-amount.z, amount.z));
	}

	void Callback(string key, object value)
	{
		string method = m_Args[key] as string;
		if (string.IsNullOrEmpty(method))
		{
			return;
		}
		object given = m_Args[key + "target"];
		GameObject receiver = given != null ? given as GameObject : gameObject;
		if (receiver == null)
		{
			return;
		}
		receiver.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
	}

	// ---- easing: fraction of the way at time fraction t ----

	static float Ease(EaseType type, float t)
	{
		if (t <= 0f)
		{
			return 0f;
		}
		if (t >= 1f)
		{
			return 1f;
		}
		float u = 1f - t;
		switch (type)
		{
			case EaseType.easeInQuad:
				return t * t;
			case EaseType.easeOutQuad:
				return 1f - u * u;
			case EaseType.easeInOutQuad:
				return t < 0.5f ? 2f * t * t : 1f - 2f * u * u;
			case EaseType.easeOutCubic:
				return 1f - u * u * u;
			case EaseType.easeInOutCubic:
				return t < 0.5f ? 4f * t * t * t : 1f - 4f * u * u * u;
			case EaseType.easeInOutQuart:
				return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * u * u * u * u;
			case EaseType.easeInSine:
				return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
			case EaseType.easeInOutSine:
				return 0.5f * (1f - Mathf.Cos(t * Mathf.PI));
			case EaseType.easeInExpo:
				return Mathf.Pow(2f, 10f * (t - 1f));
			case EaseType.easeOutExpo:
				return 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeInOutExpo:
				return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, 10f - 20f * t);
			case EaseType.easeOutBack:
				return 1f - u * u * (2.70158f * u - 1.70158f);
			// This spring curve is not iTween's formula, so its overshoot and timing differ from
			// the library's.
			case EaseType.spring:
				// Overshoots, swings back and settles on the end as the swing dies out.
				return 1f - u * Mathf.Exp(-5f * t) * Mathf.Cos(4.5f * Mathf.PI * t);
			default:
				return t;
		}
	}

	// Catmull-Rom curve through every point of the path, at fraction u of its segments.
	static Vector3 PathPoint(Vector3[] path, float u)
	{
		int last = path.Length - 1;
		if (last < 1)
		{
			return path[0];
		}
		float s = u * last;
		int i = Mathf.Min((int)s, last - 1);
		float t = s - i;
		// At each end the missing neighbour is the end point itself, while iTween adds a control
		// point beyond each end by reflecting the next point, so the curve near the ends differs.
		Vector3 p0 = path[Mathf.Max(i - 1, 0)];
		Vector3 p1 = path[i];
		Vector3 p2 = path[i + 1];
		Vector3 p3 = path[Mathf.Min(i + 2, last)];
		return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t));
	}

	// ---- arguments and values ----

	static Hashtable Lower(Hashtable args)
	{
		Hashtable table = new Hashtable();
		foreach (DictionaryEntry entry in args)
		{
			table[entry.Key.ToString().ToLowerInvariant()] = entry.Value;
		}
		return table;
	}

	static bool Flag(Hashtable args, string key)
	{
		return args[key] is bool && (bool)args[key];
	}

	static bool IsNumber(object value)
	{
		return value is float || value is int || value is double || value is long || value is short || value is byte || value is decimal;
	}

	static float Number(object value)
	{
		return Convert.ToSingle(value, CultureInfo.InvariantCulture);
	}

	// The vector under key (or the current one), with any of "x", "y", "z" put in its place.
	static Vector3 Target(Hashtable args, string key, Vector3 current)
	{
		Vector3 v = args[key] is Vector3 ? (Vector3)args[key] : current;
		if (args.Contains("x"))
		{
			v.x = Number(args["x"]);
		}
		if (args.Contains("y"))
		{
			v.y = Number(args["y"]);
		}
		if (args.Contains("z"))
		{
			v.z = Number(args["z"]);
		}
		return v;
	}

	static float[] Floats(object value)
	{
		if (value is Vector2)
		{
			Vector2 v = (Vector2)value;
			return new float[] { v.x, v.y };
		}
		if (value is Vector3)
		{
			Vector3 v = (Vector3)value;
			return new float[] { v.x, v.y, v.z };
		}
		if (value is Color)
		{
			Color c = (Color)value;
			return new float[] { c.r, c.g, c.b, c.a };
		}
		if (value is Rect)
		{
			Rect r = (Rect)value;
			return new float[] { r.x, r.y, r.width, r.height };
		}
		return new float[] { Number(value) };
	}

	object Value(float[] f)
	{
		if (m_ValueType == typeof(Vector2))
		{
			return new Vector2(f[0], f[1]);
		}
		if (m_ValueType == typeof(Vector3))
		{
			return new Vector3(f[0], f[1], f[2]);
		}
		if (m_ValueType == typeof(Color))
		{
			return new Color(f[0], f[1], f[2], f[3]);
		}
		if (m_ValueType == typeof(Rect))
		{
			return new Rect(f[0], f[1], f[2], f[3]);
		}
		return f[0];
	}

	static Vector3 ToVector3(float[] f)
	{
		return new Vector3(f[0], f[1], f[2]);
	}
}
