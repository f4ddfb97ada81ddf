// Stands in for the iTween tweening library: ValueTo adds a runner to the target object that, in the
// engine's loop, calls "onupdate" with the eased value from "from" to "to" each frame for "time" seconds,
// then sends "oncomplete" by name to the target (SendMessage). Stop ends the target's tweens.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeInBack, easeInOutCubic, easeOutBack, easeOutBounce, easeOutCubic, easeOutExpo }

	float from, to, time, elapsed;
	EaseType easeType;
	Action<float> onupdate;
	string oncomplete;
	bool stopped;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.from = Convert.ToSingle(args["from"]);
		tween.to = Convert.ToSingle(args["to"]);
		tween.time = Convert.ToSingle(args["time"]);
		tween.easeType = args["easeType"] is EaseType ease ? ease : EaseType.easeOutExpo;
		tween.onupdate = args["onupdate"] as Action<float>;
		tween.oncomplete = args["oncomplete"] as string;
		Debug.Log("[iTween] " + target.name + ": " + tween.from + " to " + tween.to + " in " + tween.time + " s, " + tween.easeType
			+ (tween.oncomplete != null ? ", then " + tween.oncomplete : ""));
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
			tween.End();
	}

	void End()
	{
		stopped = true;
		Destroy(this);
	}

	void Update()
	{
		if (stopped) return;
		elapsed += Time.deltaTime;
		float t = time > 0 ? Mathf.Clamp01(elapsed / time) : 1f;
		onupdate?.Invoke(from + (to - from) * Ease(easeType, t));
		if (t >= 1f)
		{
			End();
			if (oncomplete != null)
				gameObject.SendMessage(oncomplete);
		}
	}

	static float Ease(EaseType type, float t)
	{
		const float back = 1.70158f;
		switch (type)
		{
			case EaseType.easeInBack: return t * t * ((back + 1) * t - back);
			case EaseType.easeOutBack: t -= 1; return t * t * ((back + 1) * t + back) + 1;
			case EaseType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - MathF.Pow(-2 * t + 2, 3) / 2;
			case EaseType.easeOutCubic: return 1 - MathF.Pow(1 - t, 3);
			case EaseType.easeOutExpo: return t >= 1 ? 1 : 1 - MathF.Pow(2, -10 * t);
			default: // easeOutBounce
				if (t < 1 / 2.75f) return 7.5625f * t * t;
				if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
		}
	}
}
