// Stand-in for the tweening plug-in: animates a GameObject's position, rotation, scale or alpha over time.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	static readonly List<iTween> running = new List<iTween>();

	string kind, ease;
	float time, elapsed;
	bool local, done;
	Vector3 from, to;
	Renderer[] renderers;
	float[] alphas;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		bool local = Bool(args, "islocal");
		Vector3 from = local ? target.transform.localPosition : target.transform.position;
		Launch(target, "move", args, from, Vec(args, "position", from), local);
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		bool local = Bool(args, "islocal");
		Vector3 from = local ? target.transform.localEulerAngles : target.transform.eulerAngles;
		Vector3 to = Vec(args, "rotation", from);
		to = new Vector3(from.x + Turn(from.x, to.x), from.y + Turn(from.y, to.y), from.z + Turn(from.z, to.z));
		Launch(target, "rotate", args, from, to, local);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Vector3 from = target.transform.localScale;
		Launch(target, "scale", args, from, Vec(args, "scale", from), true);
	}

	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		Vector3 original = target.transform.localScale;
		Vector3 from = Vec(args, "scale", original);
		target.transform.localScale = from;
		Launch(target, "scale", args, from, original, true);
	}

	public static void FadeTo(GameObject target, Hashtable args)
	{
		iTween tween = Launch(target, "fade", args, Vector3.zero, new Vector3(Float(args, "alpha", 0f), 0f, 0f), false);
		tween.renderers = target.GetComponentsInChildren<Renderer>();
		tween.alphas = Array.ConvertAll(tween.renderers, r => r.material != null ? r.material.color.a : 1f);
	}

	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		Vector3 original = target.transform.localScale;
		foreach (iTween old in Find(target, "punch"))
		{
			original = old.from;
		}
		Launch(target, "punch", Hash("time", time), original, amount, true);
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in Find(target, null))
		{
			tween.End();
		}
	}

	static List<iTween> Find(GameObject target, string kind)
	{
		running.RemoveAll(t => t == null);
		return running.FindAll(t => t.gameObject == target && (kind == null || t.kind == kind));
	}

	/// <summary>
	/// Only time, easetype and the keys each method reads are taken; keys such as delay, looptype
	/// or oncomplete are ignored here, unlike iTween, which honours them.
	/// </summary>
	static iTween Launch(GameObject target, string kind, Hashtable args, Vector3 from, Vector3 to, bool local)
	{
		foreach (iTween old in Find(target, kind))
		{
			old.End();
		}
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.from = from;
		tween.to = to;
		tween.local = local;
		tween.time = Float(args, "time", 1f);
		// A tween without easetype runs linear in this stub, unlike iTween, whose default ease is
		// easeOutExpo.
		tween.ease = args.Contains("easetype") ? args["easetype"].ToString() : "linear";
		running.Add(tween);
		return tween;
	}

	static bool Bool(Hashtable args, string key)
	{
		return args.Contains(key) && Convert.ToBoolean(args[key]);
	}

	static float Float(Hashtable args, string key, float fallback)
	{
		return args.Contains(key) ? Convert.ToSingle(args[key]) : fallback;
	}

	static Vector3 Vec(Hashtable args, string key, Vector3 current)
	{
		Vector3 v = args.Contains(key) ? (Vector3)args[key] : current;
		return new Vector3(Float(args, "x", v.x), Float(args, "y", v.y), Float(args, "z", v.z));
	}

	static float Turn(float a, float b)
	{
		float d = (b - a) % 360f;
		return d > 180f ? d - 360f : d <= -180f ? d + 360f : d;
	}

	static float Bounce(float p)
	{
		float shift = 0f, lift = 0f;
		if (p >= 2.5f / 2.75f)
		{
			shift = 2.625f;
			lift = 0.984375f;
		}
		else if (p >= 2f / 2.75f)
		{
			shift = 2.25f;
			lift = 0.9375f;
		}
		else if (p >= 1f / 2.75f)
		{
			shift = 1.5f;
			lift = 0.75f;
		}
		p -= shift / 2.75f;
		return 7.5625f * p * p + lift;
	}

	static float Ease(string name, float p)
	{
		switch (name)
		{
			case "easeInOutSine": return -0.5f * (Mathf.Cos(Mathf.PI * p) - 1f);
			case "easeOutSine": return Mathf.Sin(p * Mathf.PI * 0.5f);
			case "easeOutBounce": return Bounce(p);
			case "easeInOutBounce": return p < 0.5f ? (1f - Bounce(1f - 2f * p)) * 0.5f : Bounce(2f * p - 1f) * 0.5f + 0.5f;
			// Any other ease name runs linear here, unlike iTween, which has a curve of its own
			// for each ease type.
			default: return p;
		}
	}

	void Update()
	{
		if (done)
		{
			return;
		}
		elapsed += Time.deltaTime;
		float p = elapsed >= time - 1e-5f ? 1f : elapsed / time;
		float e = Ease(ease, p);
		Vector3 v = from + (to - from) * e;
		switch (kind)
		{
			case "move":
				if (local)
				{
					transform.localPosition = v;
				}
				else
				{
					transform.position = v;
				}
				break;
			case "rotate":
				if (local)
				{
					transform.localEulerAngles = v;
				}
				else
				{
					transform.eulerAngles = v;
				}
				break;
			case "scale":
				transform.localScale = v;
				break;
			case "punch":
				// Punch is one half-sine swell and back here, unlike iTween's punch, which shakes
				// and dies away.
				transform.localScale = p >= 1f ? from : from + to * Mathf.Sin(p * Mathf.PI);
				break;
			case "fade":
				for (int i = 0; i < renderers.Length; i++)
				{
					if (renderers[i] == null || renderers[i].material == null)
					{
						continue;
					}
					Color c = renderers[i].material.color;
					c.a = alphas[i] + (to.x - alphas[i]) * e;
					renderers[i].material.color = c;
				}
				break;
		}
		if (p >= 1f)
		{
			End();
		}
	}

	void End()
	{
		done = true;
		running.Remove(this);
		Destroy(this);
	}
}
