// Stand-in for the iTween plug-in: each tween that iTween.Hash describes is an iTween component that moves a position, scale, rotation, colour or value over Time and sends its onstart/onupdate/oncomplete callbacks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// This stub has fewer ease types than iTween, which also offers easeInOutCubic, spring and
	/// punch, among others. The order differs as well, so a type's numeric value does not match
	/// iTween's.
	/// </summary>
	public enum EaseType
	{
		easeInQuad,
		easeOutQuad,
		easeInOutQuad,
		easeInCubic,
		easeOutCubic,
		easeInQuart,
		easeOutQuart,
		easeInOutQuart,
		easeInQuint,
		easeInSine,
		easeOutSine,
		easeInOutSine,
		easeInExpo,
		easeOutExpo,
		linear,
		easeInBack,
		easeOutBack,
		easeInOutBack,
		easeOutElastic,
		easeInOutBounce,
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong,
	}

	public delegate void OnUpdateDelegate(float value);

	enum Kind
	{
		Move,
		Scale,
		Rotate,
		ShakePosition,
		ShakeRotation,
		Value,
		Color,
	}

	enum ValueKind
	{
		Float,
		Vector2,
		Vector3,
		Color,
	}

	const float DefaultTime = 1f;
	const EaseType DefaultEaseType = EaseType.easeOutExpo;

	static readonly List<iTween> s_Tweens = new List<iTween>();

	public string id = "";
	public string _name = "";
	public bool isRunning;

	Kind m_Kind;
	ValueKind m_ValueKind;
	Dictionary<string, object> m_Args;
	float m_Time;
	float m_DelayLeft;
	float m_Elapsed;
	EaseType m_EaseType;
	LoopType m_LoopType;
	bool m_IsLocal;
	bool m_IgnoreTimeScale;
	bool m_IsPaused;
	bool m_IsFinished;
	bool m_IsDisposed;
	bool m_IsReversed;
	float[] m_From;
	float[] m_To;
	float[] m_Current;
	Vector3[] m_Path;
	Renderer[] m_Renderers;

	#region Launchers

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable(args.Length / 2);
		// With an odd number of arguments, this stub silently drops the last one. iTween instead
		// logs an error and returns null rather than a table.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Move);
	}

	public static void MoveFrom(GameObject target, Hashtable args)
	{
		Dictionary<string, object> clean = Clean(args);
		bool isLocal = GetBool(clean, "islocal", false);
		Vector3 original = isLocal ? target.transform.localPosition : target.transform.position;
		Vector3 from = GetVectorOrAxes(clean, "position", original, isLocal);
		if (isLocal) target.transform.localPosition = from;
		else target.transform.position = from;
		SetReturn(clean, "position", original);
		Launch(target, clean, Kind.Move);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Scale);
	}

	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		Dictionary<string, object> clean = Clean(args);
		Vector3 original = target.transform.localScale;
		target.transform.localScale = GetVectorOrAxes(clean, "scale", original, true);
		SetReturn(clean, "scale", original);
		Launch(target, clean, Kind.Scale);
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Rotate);
	}

	public static void RotateAdd(GameObject target, Hashtable args)
	{
		Dictionary<string, object> clean = Clean(args);
		clean["amount"] = GetVectorOrAxes(clean, "amount", Vector3.zero, true);
		Launch(target, clean, Kind.Rotate);
	}

	public static void RotateBy(GameObject target, Hashtable args)
	{
		Dictionary<string, object> clean = Clean(args);
		clean["amount"] = GetVectorOrAxes(clean, "amount", Vector3.zero, true) * 360f;
		Launch(target, clean, Kind.Rotate);
	}

	public static void ShakePosition(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.ShakePosition);
	}

	public static void ShakeRotation(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.ShakeRotation);
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Value);
	}

	public static void ColorTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Color);
	}

	public static void ColorFrom(GameObject target, Color color, float time)
	{
		Renderer[] renderers = target.GetComponentsInChildren<Renderer>();
		Color original = renderers.Length > 0 ? renderers[0].material.color : Color.white;
		foreach (Renderer renderer in renderers) renderer.material.color = color;
		Launch(target, Hash("color", original, "time", time), Kind.Color);
	}

	/// <summary>
	/// Makes a From tween's arguments go back to the original value.
	/// </summary>
	static void SetReturn(Dictionary<string, object> args, string key, Vector3 original)
	{
		args.Remove("x");
		args.Remove("y");
		args.Remove("z");
		args[key] = original;
	}

	static void Launch(GameObject target, IDictionary args, Kind kind)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.m_Kind = kind;
		tween.m_Args = Clean(args);
		tween.Setup();
	}

	#endregion

	#region Control

	public static void Stop()
	{
		foreach (iTween tween in s_Tweens.ToArray()) tween.Dispose();
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) tween.Dispose();
	}

	public static void StopByName(string name)
	{
		foreach (iTween tween in s_Tweens.ToArray())
		{
			if (tween._name == name) tween.Dispose();
		}
	}

	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (tween._name == name) tween.Dispose();
		}
	}

	/// <summary>
	/// Puts the tweens of that name on the object at their end at once and sends their oncomplete.
	/// </summary>
	public static void StopAndCompleteByName(GameObject target, string name)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (tween._name == name && !tween.m_IsFinished) tween.CompleteNow();
		}
	}

	public static bool IsRunningByName(GameObject target, string name)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (tween._name == name && !tween.m_IsFinished) return true;
		}
		return false;
	}

	public static void Pause(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) tween.m_IsPaused = true;
	}

	/// <summary>
	/// Forgets the tweens whose component or object has been destroyed.
	/// </summary>
	public static void ClearInvalidTweeens()
	{
		s_Tweens.RemoveAll(tween => tween == null || tween.gameObject == null);
	}

	#endregion

	#region Component

	void Awake()
	{
		id = Guid.NewGuid().ToString("N");
	}

	void Setup()
	{
		_name = GetString(m_Args, "name", "");
		m_DelayLeft = GetFloat(m_Args, "delay", 0f);
		// Only EaseType and LoopType values are read here. A name given as a string falls back to
		// easeOutExpo or none in this stub, whereas iTween parses the string into the enum.
		m_EaseType = m_Args.TryGetValue("easetype", out object ease) && ease is EaseType easeType ? easeType : DefaultEaseType;
		m_LoopType = m_Args.TryGetValue("looptype", out object loop) && loop is LoopType loopType ? loopType : LoopType.none;
		m_IsLocal = GetBool(m_Args, "islocal", false);
		m_IgnoreTimeScale = GetBool(m_Args, "ignoretimescale", false);
		s_Tweens.Add(this);
	}

	void Update()
	{
		if (m_IsPaused || m_IsFinished) return;
		// Time.deltaTime is zero at a time scale of zero, so an ignoretimescale tween stands still
		// then in this stub. iTween times such tweens by real time and keeps them running.
		float deltaTime = m_IgnoreTimeScale && Time.timeScale > 0f ? Time.deltaTime / Time.timeScale : Time.deltaTime;
		if (!isRunning)
		{
			m_DelayLeft -= deltaTime;
			if (m_DelayLeft > 0f) return;
			Begin();
			if (m_IsFinished) return;
		}
		else
		{
			m_Elapsed += deltaTime;
		}
		Step();
	}

	void OnDestroy()
	{
		s_Tweens.Remove(this);
	}

	void Begin()
	{
		isRunning = true;
		m_Elapsed = 0f;
		if (m_Kind == Kind.Move || m_Kind == Kind.Scale || m_Kind == Kind.Rotate)
		{
			foreach (iTween other in GetComponents<iTween>())
			{
				if (other != this && other.m_Kind == m_Kind && other.isRunning && !other.m_IsFinished) other.Dispose();
			}
		}
		Capture();
		Callback("onstart", CurrentValue());
	}

	void Step()
	{
		bool isCycleEnd = m_Elapsed >= m_Time;
		float percentage = isCycleEnd ? 1f : m_Elapsed / m_Time;
		Apply(m_IsReversed ? 1f - percentage : percentage);
		Callback("onupdate", CurrentValue());
		if (!isCycleEnd) return;

		if (m_LoopType == LoopType.none)
		{
			m_IsFinished = true;
			Callback("oncomplete", CurrentValue());
			Dispose();
			return;
		}
		Callback("oncomplete", CurrentValue());
		if (m_IsFinished) return;
		m_Elapsed -= m_Time;
		if (m_LoopType == LoopType.pingPong) m_IsReversed = !m_IsReversed;
	}

	void CompleteNow()
	{
		if (!isRunning)
		{
			isRunning = true;
			Capture();
		}
		Apply(1f);
		m_IsFinished = true;
		Callback("oncomplete", CurrentValue());
		Dispose();
	}

	void Dispose()
	{
		if (m_IsDisposed) return;
		m_IsDisposed = true;
		m_IsFinished = true;
		isRunning = false;
		s_Tweens.Remove(this);
		Destroy(this);
	}

	#endregion

	#region Values

	/// <summary>
	/// Reads the start and end values when the tween begins, after its delay.
	/// </summary>
	void Capture()
	{
		Transform target = transform;
		switch (m_Kind)
		{
		case Kind.Move:
			{
				Vector3 from = m_IsLocal ? target.localPosition : target.position;
				if (m_Args.TryGetValue("path", out object path) && path != null)
				{
					List<Vector3> points = new List<Vector3>();
					if (GetBool(m_Args, "movetopath", true)) points.Add(from);
					if (path is Vector3[] vectors) points.AddRange(vectors);
					else if (path is Transform[] transforms)
					{
						foreach (Transform point in transforms) points.Add(m_IsLocal ? point.localPosition : point.position);
					}
					m_Path = points.ToArray();
					SetRange(from, m_Path[m_Path.Length - 1], PathLength(m_Path));
				}
				else
				{
					Vector3 to = GetVectorOrAxes(m_Args, "position", from, m_IsLocal);
					SetRange(from, to, Vector3.Distance(from, to));
				}
				break;
			}
		case Kind.Scale:
			{
				Vector3 from = target.localScale;
				Vector3 to = GetVectorOrAxes(m_Args, "scale", from, true);
				SetRange(from, to, Vector3.Distance(from, to));
				break;
			}
		case Kind.Rotate:
			{
				Vector3 from = m_IsLocal ? target.localEulerAngles : target.eulerAngles;
				Vector3 to;
				if (m_Args.TryGetValue("amount", out object amount) && amount is Vector3 add)
				{
					to = from + add;
				}
				else
				{
					to = GetVectorOrAxes(m_Args, "rotation", from, m_IsLocal);
					to = new Vector3(from.x + Mathf.DeltaAngle(from.x, to.x), from.y + Mathf.DeltaAngle(from.y, to.y), from.z + Mathf.DeltaAngle(from.z, to.z));
				}
				SetRange(from, to, Vector3.Distance(from, to));
				break;
			}
		case Kind.ShakePosition:
		case Kind.ShakeRotation:
			{
				Vector3 from = m_Kind == Kind.ShakePosition
					? (m_IsLocal ? target.localPosition : target.position)
					: (m_IsLocal ? target.localEulerAngles : target.eulerAngles);
				Vector3 amount = GetVectorOrAxes(m_Args, "amount", Vector3.zero, true);
				SetRange(from, amount, 0f);
				break;
			}
		case Kind.Value:
			{
				object from = m_Args.TryGetValue("from", out object fromValue) ? fromValue : 0f;
				object to = m_Args.TryGetValue("to", out object toValue) ? toValue : 0f;
				m_ValueKind = from is Color ? ValueKind.Color : from is Vector3 ? ValueKind.Vector3 : from is Vector2 ? ValueKind.Vector2 : ValueKind.Float;
				m_From = ToComponents(from);
				m_To = ToComponents(to);
				m_Current = (float[])m_From.Clone();
				m_Time = GetFloat(m_Args, "time", DefaultTime);
				break;
			}
		case Kind.Color:
			{
				m_Renderers = GetComponentsInChildren<Renderer>();
				Color from = m_Renderers.Length > 0 ? m_Renderers[0].material.color : Color.white;
				Color to = m_Args.TryGetValue("color", out object color) && color is Color toColor ? toColor : from;
				to = new Color(GetFloat(m_Args, "r", to.r), GetFloat(m_Args, "g", to.g), GetFloat(m_Args, "b", to.b), GetFloat(m_Args, "a", to.a));
				m_ValueKind = ValueKind.Color;
				m_From = ToComponents(from);
				m_To = ToComponents(to);
				m_Current = (float[])m_From.Clone();
				m_Time = GetFloat(m_Args, "time", DefaultTime);
				break;
			}
		}
	}

	void SetRange(Vector3 from, Vector3 to, float distance)
	{
		m_ValueKind = ValueKind.Vector3;
		m_From = ToComponents(from);
		m_To = ToComponents(to);
		m_Current = (float[])m_From.Clone();
		m_Time = m_Args.ContainsKey("speed") ? distance / Mathf.Max(GetFloat(m_Args, "speed", 1f), 0.0001f) : GetFloat(m_Args, "time", DefaultTime);
	}

	void Apply(float percentage)
	{
		float eased = Ease(m_EaseType, percentage);
		Transform target = transform;
		switch (m_Kind)
		{
		case Kind.Move:
			{
				Vector3 position = m_Path != null ? PathPoint(m_Path, eased) : Interpolate(eased);
				if (m_IsLocal) target.localPosition = position;
				else target.position = position;
				break;
			}
		case Kind.Scale:
			target.localScale = Interpolate(eased);
			break;
		case Kind.Rotate:
			{
				Vector3 euler = Interpolate(eased);
				if (m_IsLocal) target.localEulerAngles = euler;
				else target.eulerAngles = euler;
				break;
			}
		case Kind.ShakePosition:
		case Kind.ShakeRotation:
			{
				Vector3 start = new Vector3(m_From[0], m_From[1], m_From[2]);
				Vector3 shaken = start;
				if (percentage < 1f)
				{
					float fade = 1f - percentage;
					shaken += new Vector3(UnityEngine.Random.Range(-m_To[0], m_To[0]), UnityEngine.Random.Range(-m_To[1], m_To[1]), UnityEngine.Random.Range(-m_To[2], m_To[2])) * fade;
				}
				if (m_Kind == Kind.ShakePosition)
				{
					if (m_IsLocal) target.localPosition = shaken;
					else target.position = shaken;
				}
				else
				{
					if (m_IsLocal) target.localEulerAngles = shaken;
					else target.eulerAngles = shaken;
				}
				m_Current = ToComponents(shaken);
				break;
			}
		case Kind.Value:
			Interpolate(eased);
			break;
		case Kind.Color:
			Interpolate(eased);
			foreach (Renderer renderer in m_Renderers)
			{
				if (renderer != null) renderer.material.color = (Color)CurrentValue();
			}
			break;
		}
	}

	Vector3 Interpolate(float eased)
	{
		for (int i = 0; i < m_From.Length; i++) m_Current[i] = m_From[i] + (m_To[i] - m_From[i]) * eased;
		return m_Current.Length >= 3 ? new Vector3(m_Current[0], m_Current[1], m_Current[2]) : Vector3.zero;
	}

	object CurrentValue()
	{
		if (m_Current == null) return null;
		switch (m_ValueKind)
		{
		case ValueKind.Float: return m_Current[0];
		case ValueKind.Vector2: return new Vector2(m_Current[0], m_Current[1]);
		case ValueKind.Color: return new Color(m_Current[0], m_Current[1], m_Current[2], m_Current[3]);
		default: return new Vector3(m_Current[0], m_Current[1], m_Current[2]);
		}
	}

	static float[] ToComponents(object value)
	{
		switch (value)
		{
		case Vector3 vector3: return new[] { vector3.x, vector3.y, vector3.z };
		case Vector2 vector2: return new[] { vector2.x, vector2.y };
		case Color color: return new[] { color.r, color.g, color.b, color.a };
		default: return new[] { Convert.ToSingle(value) };
		}
	}

	static float PathLength(Vector3[] path)
	{
		float length = 0f;
		for (int i = 1; i < path.Length; i++) length += Vector3.Distance(path[i - 1], path[i]);
		return length;
	}

	/// <summary>
	/// A point of the Catmull-Rom curve through the path's points, the segments sharing the percentage evenly.
	/// </summary>
	static Vector3 PathPoint(Vector3[] path, float percentage)
	{
		if (path.Length == 1) return path[0];
		int segments = path.Length - 1;
		float scaled = Mathf.Clamp(percentage, 0f, 1f) * segments;
		int segment = Mathf.Min((int)scaled, segments - 1);
		float u = scaled - segment;
		Vector3 p0 = path[Mathf.Max(segment - 1, 0)];
		Vector3 p1 = path[segment];
		Vector3 p2 = path[segment + 1];
		Vector3 p3 = path[Mathf.Min(segment + 2, segments)];
		return 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
	}

	static float Ease(EaseType type, float t)
	{
		const float back = 1.70158f;
		switch (type)
		{
		case EaseType.linear: return t;
		case EaseType.easeInQuad: return t * t;
		case EaseType.easeOutQuad: return t * (2f - t);
		case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
		case EaseType.easeInCubic: return t * t * t;
		case EaseType.easeOutCubic: return 1f + Mathf.Pow(t - 1f, 3f);
		case EaseType.easeInQuart: return Mathf.Pow(t, 4f);
		case EaseType.easeOutQuart: return 1f - Mathf.Pow(t - 1f, 4f);
		case EaseType.easeInOutQuart: return t < 0.5f ? 8f * Mathf.Pow(t, 4f) : 1f - 8f * Mathf.Pow(t - 1f, 4f);
		case EaseType.easeInQuint: return Mathf.Pow(t, 5f);
		case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
		case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI * 0.5f);
		case EaseType.easeInOutSine: return 0.5f * (1f - Mathf.Cos(Mathf.PI * t));
		case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
		case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		case EaseType.easeInBack: return t * t * ((back + 1f) * t - back);
		case EaseType.easeOutBack: return 1f + (t - 1f) * (t - 1f) * ((back + 1f) * (t - 1f) + back);
		case EaseType.easeInOutBack:
			{
				const float s = back * 1.525f;
				float u = 2f * t;
				return u < 1f ? 0.5f * u * u * ((s + 1f) * u - s) : 0.5f * ((u - 2f) * (u - 2f) * ((s + 1f) * (u - 2f) + s) + 2f);
			}
		case EaseType.easeOutElastic:
			return t <= 0f ? 0f : t >= 1f ? 1f : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
		case EaseType.easeInOutBounce:
			return t < 0.5f ? 0.5f * (1f - BounceOut(1f - 2f * t)) : 0.5f * (1f + BounceOut(2f * t - 1f));
		default: return t;
		}
	}

	static float BounceOut(float t)
	{
		const float n = 7.5625f;
		const float d = 2.75f;
		if (t < 1f / d) return n * t * t;
		if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
		if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
		t -= 2.625f / d;
		return n * t * t + 0.984375f;
	}

	#endregion

	#region Callbacks

	/// <summary>
	/// Sends a callback: a method name goes by SendMessage to the callback's target (the tweened object unless
	/// "...target" names one), a delegate is called. Either gets "...params" if given; else a delegate, or the
	/// method of a value tween, gets the tween's current value.
	/// </summary>
	void Callback(string callback, object value)
	{
		if (!m_Args.TryGetValue(callback, out object handler) || handler == null) return;
		object argument = m_Args.TryGetValue(callback + "params", out object parameters) ? parameters : handler is Delegate || m_Kind == Kind.Value ? value : null;
		// This stub calls delegates. iTween accepts only a method name given as a string and logs
		// an error for any other callback value.
		if (handler is Delegate function)
		{
			ParameterInfo[] parameterInfos = function.GetType().GetMethod("Invoke").GetParameters();
			object[] arguments = parameterInfos.Length == 0 ? new object[0] : new[] { ConvertArgument(argument, parameterInfos[0].ParameterType) };
			try
			{
				function.DynamicInvoke(arguments);
			}
			catch (TargetInvocationException exception)
			{
				ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
			}
			return;
		}
		string methodName = handler as string;
		if (string.IsNullOrEmpty(methodName)) return;
		GameObject target = m_Args.TryGetValue(callback + "target", out object targetObject) && targetObject is GameObject targetGameObject ? targetGameObject : gameObject;
		if (target == null) return;
		if (argument != null) target.SendMessage(methodName, argument, SendMessageOptions.DontRequireReceiver);
		else target.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
	}

	static object ConvertArgument(object argument, Type type)
	{
		if (argument != null && type.IsInstanceOfType(argument)) return argument;
		if (argument is IConvertible && type.IsPrimitive) return Convert.ChangeType(argument, type);
		return type.IsValueType ? Activator.CreateInstance(type) : null;
	}

	#endregion

	#region Arguments

	static Dictionary<string, object> Clean(IDictionary args)
	{
		Dictionary<string, object> clean = new Dictionary<string, object>();
		if (args == null) return clean;
		foreach (DictionaryEntry entry in args)
		{
			clean[entry.Key.ToString().ToLowerInvariant()] = entry.Value;
		}
		return clean;
	}

	static string GetString(Dictionary<string, object> args, string key, string fallback)
	{
		return args.TryGetValue(key, out object value) && value != null ? value.ToString() : fallback;
	}

	static float GetFloat(Dictionary<string, object> args, string key, float fallback)
	{
		return args.TryGetValue(key, out object value) && value is IConvertible ? Convert.ToSingle(value) : fallback;
	}

	static bool GetBool(Dictionary<string, object> args, string key, bool fallback)
	{
		return args.TryGetValue(key, out object value) && value is bool flag ? flag : fallback;
	}

	static Vector3 GetVector(Dictionary<string, object> args, string key, Vector3 fallback)
	{
		if (!args.TryGetValue(key, out object value)) return fallback;
		switch (value)
		{
		case Vector3 vector3: return vector3;
		case Vector2 vector2: return new Vector3(vector2.x, vector2.y, fallback.z);
		case Transform transform: return key == "scale" ? transform.localScale : key == "rotation" ? transform.eulerAngles : transform.position;
		default: return fallback;
		}
	}

	/// <summary>
	/// The vector under key, else the fallback with the axes that "x", "y" and "z" give.
	/// </summary>
	static Vector3 GetVectorOrAxes(Dictionary<string, object> args, string key, Vector3 fallback, bool isLocal)
	{
		if (args.TryGetValue(key, out object value) && value is Transform transform && isLocal && key == "position") return transform.localPosition;
		Vector3 vector = GetVector(args, key, fallback);
		return new Vector3(GetFloat(args, "x", vector.x), GetFloat(args, "y", vector.y), GetFloat(args, "z", vector.z));
	}

	#endregion
}
