// Stand-in for iTween (Bob Berkebile's tweening library): each tween is an iTween component on its target that runs over game time, reaches its end value exactly and sends its callbacks by SendMessage.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Tweens a GameObject's position, rotation or scale, or a single float, over game time. Each
/// launcher lowers keys and turns numbers into floats, then adds one iTween component that holds
/// these arguments. Its Update waits out the delay, then at start removes a conflicting tween of
/// the same kind and records start and end values. Each frame it applies the eased value and steps
/// the percentage; at the end it snaps to the exact end value and sends callbacks by SendMessage.
/// It then either destroys itself or, for ping-pong, reverses and waits the delay again.
/// </summary>
public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only eight ease names exist here, while real iTween's EaseType also has easeOutExpo, spring,
	/// punch and many more. An easetype string naming one of those makes Enum.Parse throw here,
	/// where real iTween accepts it.
	/// </summary>
	public enum EaseType
	{
		easeInSine,
		easeOutSine,
		easeInOutSine,
		easeInBack,
		easeOutBack,
		easeInOutBack,
		easeOutBounce,
		linear
	}

	/// <summary>
	/// Only pingPong exists here, while real iTween's LoopType also has none and loop. Without
	/// loop, every tween here other than a ping-pong one runs once.
	/// </summary>
	public enum LoopType
	{
		pingPong
	}

	/// <summary>
	/// Only isLocal exists here; real iTween.Defaults also holds defaults such as time, delay,
	/// easeType and loopType.
	/// </summary>
	public static class Defaults
	{
		public static bool isLocal = false;
	}

	const float DefaultTime = 1f;

	// what this tween is: type "move" / "scale" / "rotate" / "shake" / "value", method "to" / "by" / "position" ...
	string type, method;
	Hashtable tweenArguments;
	float time, delay, delayLeft, runningTime, percentage;
	bool isLocal, reverse, loop, started, isRunning, disposed, pingPong;
	EaseType? easeType;
	Vector3[] vector3s;
	float[] floats;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hashTable = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0)
		{
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		for (int i = 0; i < args.Length - 1; i += 2)
			hashTable.Add(args[i], args[i + 1]);
		return hashTable;
	}

	public static void Init(GameObject target)
	{
		MoveBy(target, Hash("amount", Vector3.zero, "time", 0f));
	}

	#region launchers
	public static void ValueTo(GameObject target, Hashtable args)
	{
		args = CleanArgs(args);
		if (!args.Contains("onupdate") || !args.Contains("from") || !args.Contains("to"))
		{
			Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.");
			return;
		}
		Launch(target, args, "value", "float");
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		ScaleTo(target, Hash("scale", scale, "time", time));
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "scale", "to");
	}

	public static void ScaleFrom(GameObject target, Vector3 scale, float time)
	{
		ScaleFrom(target, Hash("scale", scale, "time", time));
	}

	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		args = CleanArgs(args);
		Vector3 tempScale = target.transform.localScale;
		Vector3 fromScale = tempScale;
		if (args.Contains("scale"))
			fromScale = (Vector3)args["scale"];
		else
			fromScale = ReadXYZ(args, fromScale);
		target.transform.localScale = fromScale;
		args["scale"] = tempScale;
		Launch(target, args, "scale", "to");
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "move", "to");
	}

	public static void MoveFrom(GameObject target, Hashtable args)
	{
		args = CleanArgs(args);
		bool local = args.Contains("islocal") ? (bool)args["islocal"] : Defaults.isLocal;
		Vector3 tempPosition = local ? target.transform.localPosition : target.transform.position;
		Vector3 fromPosition = tempPosition;
		if (args.Contains("position"))
			fromPosition = (Vector3)args["position"];
		else
			fromPosition = ReadXYZ(args, fromPosition);
		if (local)
			target.transform.localPosition = fromPosition;
		else
			target.transform.position = fromPosition;
		args["position"] = tempPosition;
		Launch(target, args, "move", "to");
	}

	public static void MoveBy(GameObject target, Hashtable args)
	{
		Launch(target, args, "move", "by");
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "rotate", "to");
	}

	public static void RotateFrom(GameObject target, Hashtable args)
	{
		args = CleanArgs(args);
		bool local = args.Contains("islocal") ? (bool)args["islocal"] : Defaults.isLocal;
		Vector3 tempRotation = local ? target.transform.localEulerAngles : target.transform.eulerAngles;
		Vector3 fromRotation = tempRotation;
		if (args.Contains("rotation"))
			fromRotation = (Vector3)args["rotation"];
		else
			fromRotation = ReadXYZ(args, fromRotation);
		if (local)
			target.transform.localEulerAngles = fromRotation;
		else
			target.transform.eulerAngles = fromRotation;
		args["rotation"] = tempRotation;
		Launch(target, args, "rotate", "to");
	}

	public static void RotateBy(GameObject target, Hashtable args)
	{
		Launch(target, args, "rotate", "by");
	}

	public static void ShakePosition(GameObject target, Hashtable args)
	{
		Launch(target, args, "shake", "position");
	}

	public static void ShakeRotation(GameObject target, Hashtable args)
	{
		Launch(target, args, "shake", "rotation");
	}

	public static void ShakeScale(GameObject target, Vector3 amount, float time)
	{
		Hashtable args = CleanArgs(Hash("amount", amount, "time", time));
		Launch(target, args, "shake", "scale");
	}

	static void Launch(GameObject target, Hashtable args, string type, string method)
	{
		args = CleanArgs(args);
		args["type"] = type;
		args["method"] = method;
		iTween tween = target.AddComponent<iTween>();
		tween.tweenArguments = args;
		tween.RetrieveArgs();
	}

	// Numbers become floats and keys lower case, as iTween's CleanArgs does.
	static Hashtable CleanArgs(Hashtable args)
	{
		Hashtable clean = new Hashtable(args.Count);
		foreach (DictionaryEntry item in args)
		{
			object value = item.Value;
			if (value is int)
				value = (float)(int)value;
			else if (value is double)
				value = (float)(double)value;
			clean[item.Key.ToString().ToLower()] = value;
		}
		return clean;
	}

	static Vector3 ReadXYZ(Hashtable args, Vector3 v)
	{
		if (args.Contains("x")) v.x = (float)args["x"];
		if (args.Contains("y")) v.y = (float)args["y"];
		if (args.Contains("z")) v.z = (float)args["z"];
		return v;
	}
	#endregion

	#region stopping
	public static void Stop(GameObject target)
	{
		foreach (iTween item in target.GetComponents<iTween>())
			item.Dispose();
	}

	public static void Stop(GameObject target, bool includechildren)
	{
		Stop(target);
		if (includechildren)
		{
			foreach (Transform child in target.transform)
				Stop(child.gameObject, true);
		}
	}

	// type is the start of type+method, e.g. "scaleto" or "move".
	public static void Stop(GameObject target, string type)
	{
		foreach (iTween item in target.GetComponents<iTween>())
		{
			string targetType = item.type + item.method;
			if (targetType.ToLower().StartsWith(type.ToLower()))
				item.Dispose();
		}
	}

	void Dispose()
	{
		disposed = true;
		isRunning = false;
		Destroy(this);
	}
	#endregion

	#region running
	void RetrieveArgs()
	{
		type = (string)tweenArguments["type"];
		method = (string)tweenArguments["method"];
		// Only "time" sets the duration. Real iTween also takes "speed" in place of "time" and
		// honours "ignoretimescale", but both are ignored here, so a tween given only a speed runs
		// for the one-second default.
		time = tweenArguments.Contains("time") ? (float)tweenArguments["time"] : DefaultTime;
		delay = tweenArguments.Contains("delay") ? (float)tweenArguments["delay"] : 0f;
		delayLeft = delay;
		isLocal = tweenArguments.Contains("islocal") ? (bool)tweenArguments["islocal"] : Defaults.isLocal;
		pingPong = tweenArguments.Contains("looptype") && (LoopType)tweenArguments["looptype"] == LoopType.pingPong;
		if (tweenArguments.Contains("easetype"))
		{
			object ease = tweenArguments["easetype"];
			easeType = ease is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)ease, true) : (EaseType)ease;
		}
	}

	void Update()
	{
		if (disposed)
			return;
		if (!started)
		{
			// the delay before the first start and before each loop restart
			if (delayLeft > 0f)
			{
				delayLeft -= Time.deltaTime;
				if (delayLeft > 0f)
					return;
			}
			TweenStart();
			if (disposed)
				return;
		}
		if (!isRunning)
			return;
		if (!reverse)
		{
			if (percentage < 1f)
				TweenUpdate();
			else
				TweenComplete();
		}
		else
		{
			if (percentage > 0f)
				TweenUpdate();
			else
				TweenComplete();
		}
	}

	void TweenStart()
	{
		started = true;
		CallBack("onstart");
		if (!loop)
		{
			ConflictCheck();
			if (disposed)
				return;
			GenerateTargets();
		}
		isRunning = true;
	}

	void TweenUpdate()
	{
		Apply();
		CallBack("onupdate");
		runningTime += Time.deltaTime;
		percentage = reverse ? 1f - runningTime / time : runningTime / time;
	}

	void TweenComplete()
	{
		isRunning = false;
		percentage = percentage > 0.5f ? 1f : 0f;
		Apply();
		if (type == "value")
			CallBack("onupdate");
		if (!pingPong)
			Dispose();
		else
		{
			reverse = !reverse;
			runningTime = 0f;
			loop = true;
			started = false;
			delayLeft = delay;
		}
		CallBack("oncomplete");
	}

	// A new tween of the same kind replaces a running one, unless both are identical (then the new one goes).
	void ConflictCheck()
	{
		foreach (iTween item in GetComponents<iTween>())
		{
			if (item.type == "value")
				return;
			if (item == this || item.disposed || !item.isRunning || item.type != type)
				continue;
			if (item.method != method)
				return;
			if (item.tweenArguments.Count != tweenArguments.Count)
			{
				item.Dispose();
				return;
			}
			foreach (DictionaryEntry currentProp in tweenArguments)
			{
				if (!item.tweenArguments.Contains(currentProp.Key) || !Equals(item.tweenArguments[currentProp.Key], currentProp.Value))
				{
					item.Dispose();
					return;
				}
			}
			Dispose();
			return;
		}
	}

	void GenerateTargets()
	{
		Transform t = transform;
		vector3s = new Vector3[4];
		switch (type + method)
		{
			case "valuefloat":
				// Only floats can be tweened, since "from" and "to" are cast to float. Real
				// iTween's ValueTo also tweens Vector2, Vector3, Color and Rect values.
				floats = new float[3];
				floats[0] = (float)tweenArguments["from"];
				floats[1] = (float)tweenArguments["to"];
				break;
			case "scaleto":
				vector3s[0] = vector3s[1] = t.localScale;
				if (tweenArguments.Contains("scale"))
					vector3s[1] = (Vector3)tweenArguments["scale"];
				else
					vector3s[1] = ReadXYZ(tweenArguments, vector3s[1]);
				break;
			case "moveto":
				vector3s[0] = vector3s[1] = isLocal ? t.localPosition : t.position;
				if (tweenArguments.Contains("position"))
					vector3s[1] = (Vector3)tweenArguments["position"];
				else
					vector3s[1] = ReadXYZ(tweenArguments, vector3s[1]);
				break;
			case "moveby":
				// amounts along the target's own axes, applied step by step
				if (tweenArguments.Contains("amount"))
					vector3s[1] = (Vector3)tweenArguments["amount"];
				else
					vector3s[1] = ReadXYZ(tweenArguments, Vector3.zero);
				break;
			case "rotateto":
				vector3s[0] = vector3s[1] = isLocal ? t.localEulerAngles : t.eulerAngles;
				if (tweenArguments.Contains("rotation"))
					vector3s[1] = (Vector3)tweenArguments["rotation"];
				else
					vector3s[1] = ReadXYZ(tweenArguments, vector3s[1]);
				// shortest way round
				vector3s[1] = new Vector3(Clerp(vector3s[0].x, vector3s[1].x, 1f), Clerp(vector3s[0].y, vector3s[1].y, 1f), Clerp(vector3s[0].z, vector3s[1].z, 1f));
				break;
			case "rotateby":
				// amounts in whole turns along the target's own axes
				if (tweenArguments.Contains("amount"))
					vector3s[1] = (Vector3)tweenArguments["amount"] * 360f;
				else
					vector3s[1] = ReadXYZ(tweenArguments, Vector3.zero) * 360f;
				break;
			case "shakeposition":
				vector3s[0] = isLocal ? t.localPosition : t.position;
				vector3s[1] = ShakeAmount();
				break;
			case "shakerotation":
				vector3s[0] = t.eulerAngles;
				vector3s[1] = ShakeAmount();
				break;
			case "shakescale":
				vector3s[0] = t.localScale;
				vector3s[1] = ShakeAmount();
				break;
		}
	}

	Vector3 ShakeAmount()
	{
		if (tweenArguments.Contains("amount"))
			return (Vector3)tweenArguments["amount"];
		return ReadXYZ(tweenArguments, Vector3.zero);
	}

	void Apply()
	{
		Transform t = transform;
		switch (type + method)
		{
			case "valuefloat":
				floats[2] = Ease(floats[0], floats[1], percentage);
				tweenArguments["onupdateparams"] = percentage == 1f ? floats[1] : floats[2];
				break;
			case "scaleto":
				t.localScale = percentage == 1f ? vector3s[1] : EaseVector(vector3s[0], vector3s[1], percentage);
				break;
			case "moveto":
				{
					Vector3 p = percentage == 1f ? vector3s[1] : EaseVector(vector3s[0], vector3s[1], percentage);
					if (isLocal)
						t.localPosition = p;
					else
						t.position = p;
				}
				break;
			case "moveby":
				{
					Vector3 now = EaseVector(Vector3.zero, vector3s[1], percentage);
					if (percentage == 1f) now = vector3s[1];
					if (percentage == 0f) now = Vector3.zero;
					t.position += t.rotation * (now - vector3s[3]);
					vector3s[3] = now;
				}
				break;
			case "rotateto":
				{
					Vector3 e = percentage == 1f ? vector3s[1] : EaseVector(vector3s[0], vector3s[1], percentage);
					if (isLocal)
						t.localRotation = Quaternion.Euler(e);
					else
						t.rotation = Quaternion.Euler(e);
				}
				break;
			case "rotateby":
				{
					Vector3 now = EaseVector(Vector3.zero, vector3s[1], percentage);
					if (percentage == 1f) now = vector3s[1];
					if (percentage == 0f) now = Vector3.zero;
					t.localRotation = t.localRotation * Quaternion.Euler(now - vector3s[3]);
					vector3s[3] = now;
				}
				break;
			case "shakeposition":
				if (isLocal)
					t.localPosition = vector3s[0] + ShakeOffset();
				else
					t.position = vector3s[0] + ShakeOffset();
				break;
			case "shakerotation":
				t.eulerAngles = vector3s[0];
				t.localRotation = t.localRotation * Quaternion.Euler(ShakeOffset());
				break;
			case "shakescale":
				t.localScale = vector3s[0] + ShakeOffset();
				break;
		}
	}

	// a random offset that shrinks to nothing as the shake ends
	Vector3 ShakeOffset()
	{
		float diminishingControl = 1f - percentage;
		Vector3 a = vector3s[1] * diminishingControl;
		return new Vector3(UnityEngine.Random.Range(-a.x, a.x), UnityEngine.Random.Range(-a.y, a.y), UnityEngine.Random.Range(-a.z, a.z));
	}

	void CallBack(string callbackType)
	{
		if (!tweenArguments.Contains(callbackType))
			return;
		GameObject target = tweenArguments.Contains(callbackType + "target") ? (GameObject)tweenArguments[callbackType + "target"] : gameObject;
		if (target == null)
			return;
		object callback = tweenArguments[callbackType];
		if (callback is string)
		{
			object parameter = tweenArguments[callbackType + "params"];
			if (parameter == null)
				target.SendMessage((string)callback, SendMessageOptions.DontRequireReceiver);
			else
				target.SendMessage((string)callback, parameter, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			Debug.LogError("iTween Error: Callback method references must be passed as a String!");
			Dispose();
		}
	}
	#endregion

	#region easing
	Vector3 EaseVector(Vector3 start, Vector3 end, float value)
	{
		return new Vector3(Ease(start.x, end.x, value), Ease(start.y, end.y, value), Ease(start.z, end.z, value));
	}

	float Ease(float start, float end, float value)
	{
		if (!easeType.HasValue)
		{
			// iTween's default ease: easeOutExpo
			end -= start;
			return end * (-Mathf.Pow(2f, -10f * value) + 1f) + start;
		}
		switch (easeType.Value)
		{
			case EaseType.linear:
				return Mathf.Lerp(start, end, value);
			case EaseType.easeInSine:
				end -= start;
				return -end * Mathf.Cos(value * (Mathf.PI / 2f)) + end + start;
			case EaseType.easeOutSine:
				end -= start;
				return end * Mathf.Sin(value * (Mathf.PI / 2f)) + start;
			case EaseType.easeInOutSine:
				end -= start;
				return -end * 0.5f * (Mathf.Cos(Mathf.PI * value) - 1f) + start;
			case EaseType.easeInBack:
				{
					end -= start;
					float s = 1.70158f;
					return end * value * value * ((s + 1f) * value - s) + start;
				}
			case EaseType.easeOutBack:
				{
					float s = 1.70158f;
					end -= start;
					value = value - 1f;
					return end * (value * value * ((s + 1f) * value + s) + 1f) + start;
				}
			case EaseType.easeInOutBack:
				{
					float s = 1.70158f;
					end -= start;
					value /= 0.5f;
					if (value < 1f)
					{
						s *= 1.525f;
						return end * 0.5f * (value * value * ((s + 1f) * value - s)) + start;
					}
					value -= 2f;
					s *= 1.525f;
					return end * 0.5f * (value * value * ((s + 1f) * value + s) + 2f) + start;
				}
			case EaseType.easeOutBounce:
				end -= start;
				if (value < (1f / 2.75f)) return end * (7.5625f * value * value) + start;
				if (value < (2f / 2.75f)) { value -= (1.5f / 2.75f); return end * (7.5625f * value * value + 0.75f) + start; }
				if (value < (2.5f / 2.75f)) { value -= (2.25f / 2.75f); return end * (7.5625f * value * value + 0.9375f) + start; }
				value -= (2.625f / 2.75f);
				return end * (7.5625f * value * value + 0.984375f) + start;
		}
		return Mathf.Lerp(start, end, value);
	}

	// angle interpolation the short way round
	static float Clerp(float start, float end, float value)
	{
		float min = 0f, max = 360f;
		float half = Mathf.Abs((max - min) * 0.5f);
		float retval;
		float diff;
		if ((end - start) < -half)
		{
			diff = ((max - start) + end) * value;
			retval = start + diff;
		}
		else if ((end - start) > half)
		{
			diff = -((max - end) + start) * value;
			retval = start + diff;
		}
		else
			retval = start + (end - start) * value;
		return retval;
	}
	#endregion
}
