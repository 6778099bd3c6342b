/*
 * Shows floating combat text over an actor: AddCombatText takes a label from a shared pool, or
 * instantiates the prefab when the pool is empty, then sizes, colors and punches it by severity.
 * LateUpdate ages each entry, floats it, fades it in and out and returns expired labels to the
 * pool. The pool is one static object under the UI manager, shared by every instance. The follower
 * keeps the stack over its target, and after OnParentDeath it holds a recorded position until
 * OnParentRevive. Entries are kept oldest first, and older labels are pushed away from newer ones
 * so they do not overlap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CombatText : MonoBehaviour
{
	public enum Severity
	{
		Low,
		Normal,
		High,
		Highest
	}

	public enum Style
	{
		Positive,
		Negative,
		Neutral,
		Information,
		Heal,
		// Second names: the player's side (a hit on an enemy, a friendly spell) shows as Positive.
		Viable = Positive,
		Enhancement = Positive
	}

	public enum FloatDirection
	{
		Up = 1,
		Down = -1
	}

	/// <summary>
	/// Per-label state; currentTime counts seconds since the label was added and drives its motion,
	/// color and alpha.
	/// </summary>
	private class Entry
	{
		public float currentTime;

		public CombatText.Style style;

		public CombatText.Severity severity;

		public UILabel label;

		public Vector3 offset = Vector3.zero;

		/// <summary>
		/// Style color the label started with; Highest labels blend from it toward white each
		/// frame.
		/// </summary>
		public Color colorStart;
	}

	/// <summary>
	/// Pool of inactive label objects kept as children of one root; Push parks an object there and
	/// Pop hands back the first child, so any CombatText can reuse a label another one released.
	/// </summary>
	private sealed class CombatTextCacheCollection
	{
		private GameObject root;

		private Transform rootTransform;

		private Transform GetRoot()
		{
			// Rebuilds the root if it was destroyed (Unity null check), on the UI manager's layer
			// with an identity local transform, so pooled labels stay inside the UI hierarchy.
			if (this.root == null || this.rootTransform == null)
			{
				this.root = new GameObject("_CombatTextCache");
				this.root.layer = GameController.Instance.UIManager.gameObject.layer;
				this.rootTransform = this.root.transform;
				this.root.AddComponent<UIPanel>();
				this.rootTransform.parent = GameController.Instance.UIManager.transform;
				this.rootTransform.localScale = Vector3.one;
				this.rootTransform.localPosition = Vector3.zero;
				this.rootTransform.localRotation = Quaternion.identity;
			}
			return this.rootTransform;
		}

		public void Push(GameObject go)
		{
			if (go == null)
			{
				return;
			}
			go.SetActive(false);
			go.transform.parent = this.GetRoot();
		}

		public GameObject Pop(Transform newParent)
		{
			Transform root = this.GetRoot();
			// An empty pool returns null; AddCombatText then instantiates the prefab instead.
			if (root.childCount == 0)
			{
				return null;
			}
			Transform child = root.GetChild(0);
			if (child == null)
			{
				return null;
			}
			// Position and rotation are reset here but not scale; AddCombatText sets the scale
			// after popping.
			child.parent = newParent;
			child.localPosition = Vector3.zero;
			child.localRotation = Quaternion.identity;
			child.gameObject.SetActive(true);
			return child.gameObject;
		}
	}

	/// <summary>
	/// Line spacing in UI units; the literal 26 used for label spacing and font-size normalization
	/// below has the same value.
	/// </summary>
	private const float textHeight = 26f;

	private const float entryFadeInTimeSeconds = 0.2f;

	private const float entrySolidTimeSeconds = 0.6f;

	private const float entrySolidTimeSecondsImportant = 0.85f;

	private const float entryFadeOutTimeSeconds = 0.2f;

	/// <summary>
	/// How long a hit's camera shake lasts: the time a label takes to fade in.
	/// </summary>
	public const float Duration = entryFadeInTimeSeconds;

	private const float scaleLow = 1f;

	private const float scaleNormal = 1f;

	private const float scaleHigh = 1.2f;

	private const float scaleHighest = 2f;

	private const float scalePunch = 0.5f;

	private const float scalePunchImportant = 0.75f;

	private const float scalePunchTime = 0.75f;

	private const float scalePunchTimeImportant = 1f;

	private const iTween.EaseType scaleEaseType = iTween.EaseType.easeOutElastic;

	/// <summary>
	/// Used as a sign on vertical movement: Up multiplies by +1, Down by -1.
	/// </summary>
	public CombatText.FloatDirection Direction = CombatText.FloatDirection.Down;

	[SerializeField]
	private GameObject combatTextItemPrefab;

	[SerializeField]
	private ScreenspaceActorFollower follower;

	/// <summary>
	/// Active entries, oldest first; new ones are appended at the end.
	/// </summary>
	private List<CombatText.Entry> combatTextList;

	[SerializeField]
	private float textFloatSpeed = 18f;

	[SerializeField]
	private float textHurrySpeed = 72f;

	public static string[] VocabMissedKeys;

	public static string[] VocabCriticalKeys;

	public static string[] VocabEvadeKeys;

	private static ParticleModulator textModulator;

	public static Dictionary<CombatText.Style, Color> styleColorMap;

	private bool isDead;

	/// <summary>
	/// Set by OnParentDeath; while set, new text is refused and the stack is held at
	/// lastAlivePosition.
	/// </summary>
	private bool isDying;

	/// <summary>
	/// World point the stack stays at after death: the target's position, raised to half a unit
	/// above its model collider's top when a model exists.
	/// </summary>
	private Vector3 lastAlivePosition;

	private static CombatText.CombatTextCacheCollection combatTextCache;

	private ItemModelResponder cachedTarget;

	static CombatText()
	{
		CombatText.VocabMissedKeys = new string[]
		{
			"VOCAB_MISSED_1",
			"VOCAB_MISSED_2",
			"VOCAB_MISSED_3",
			"VOCAB_MISSED_4",
			"VOCAB_MISSED_5",
			"VOCAB_MISSED_6",
			"VOCAB_MISSED_7",
			"VOCAB_MISSED_8"
		};
		CombatText.VocabCriticalKeys = new string[]
		{
			"VOCAB_CRITICAL_1",
			"VOCAB_CRITICAL_2",
			"VOCAB_CRITICAL_3",
			"VOCAB_CRITICAL_4",
			"VOCAB_CRITICAL_5",
			"VOCAB_CRITICAL_6",
			"VOCAB_CRITICAL_7",
			"VOCAB_CRITICAL_8"
		};
		CombatText.VocabEvadeKeys = new string[]
		{
			"VOCAB_EVADE_1",
			"VOCAB_EVADE_2",
			"VOCAB_EVADE_3",
			"VOCAB_EVADE_4",
			"VOCAB_EVADE_5",
			"VOCAB_EVADE_6",
			"VOCAB_EVADE_7",
			"VOCAB_EVADE_8"
		};
		// Shared by every instance; Highest-severity labels sample it to drive their color flash.
		CombatText.textModulator = new ParticleModulator
		{
			loops = 10f
		};
		CombatText.styleColorMap = new Dictionary<CombatText.Style, Color>
		{
			{
				CombatText.Style.Positive,
				new Color(1f, 1f, 0f)
			},
			{
				CombatText.Style.Negative,
				new Color(1f, 0.25f, 0.25f)
			},
			{
				CombatText.Style.Neutral,
				new Color(1f, 1f, 1f)
			},
			{
				CombatText.Style.Information,
				new Color(0.5f, 0.5f, 1f)
			},
			{
				CombatText.Style.Heal,
				new Color(0f, 1f, 0f)
			}
		};
	}

	/// <summary>
	/// Time the fade-out begins: 0.8 is the 0.2 s fade-in plus the 0.6 s solid time, and High and
	/// Highest use the longer solid time, 0.2 + 0.85.
	/// </summary>
	private static float GetFadeOutStartTimeForSeverity(CombatText.Severity severity)
	{
		switch (severity)
		{
		case CombatText.Severity.High:
		case CombatText.Severity.Highest:
			return 1.0500001f;
		}
		return 0.8f;
	}

	/// <summary>
	/// Adds the 0.2 s fade-out, so labels live 1.0 s at Low or Normal and about 1.25 s at High or
	/// Highest.
	/// </summary>
	private static float GetLivespanSecondsForSeverity(CombatText.Severity severity)
	{
		return CombatText.GetFadeOutStartTimeForSeverity(severity) + 0.2f;
	}

	/// <summary>
	/// Floating waits until this time has passed, so a Normal label floats only during its last
	/// 0.25 s.
	/// </summary>
	private static float GetPunchTimeForSeverity(CombatText.Severity severity)
	{
		switch (severity)
		{
		case CombatText.Severity.High:
		case CombatText.Severity.Highest:
			return 1f;
		}
		return 0.75f;
	}

	public static float GetScaleForSeverity(CombatText.Severity severity)
	{
		switch (severity)
		{
		case CombatText.Severity.Low:
			return 1f;
		case CombatText.Severity.Normal:
			return 1f;
		case CombatText.Severity.High:
			return 1.2f;
		case CombatText.Severity.Highest:
			return 2f;
		default:
			return 1f;
		}
	}

	public static Vector3 GetPunchScaleForSeverity(CombatText.Severity severity)
	{
		if (severity == CombatText.Severity.High || severity == CombatText.Severity.Highest)
		{
			return new Vector3(0.75f, 0.75f, 0.75f);
		}
		return new Vector3(0.5f, 0.5f, 0.5f);
	}

	private void Awake()
	{
		this.combatTextList = new List<CombatText.Entry>();
		if (this.follower != null)
		{
			// Raises the follow point 0.65 units above the target.
			this.follower.WorldOffset = new Vector3(0f, 0.65f, 0f);
		}
		// The pool is static, so only the first CombatText to wake creates it.
		if (CombatText.combatTextCache == null)
		{
			CombatText.combatTextCache = new CombatText.CombatTextCacheCollection();
		}
	}

	private void LateUpdate()
	{
		if (this.combatTextList.Count == 0)
		{
			return;
		}
		if (this.isDying && this.combatTextList.Count == 0)
		{
			this.isDying = false;
			this.isDead = true;
		}
		// While alive the stack tracks the target; while dying or dead it is pinned to
		// lastAlivePosition.
		if (!this.isDead && !this.isDying)
		{
			if (this.follower != null)
			{
				this.follower.FollowTarget();
			}
		}
		else if (this.follower != null)
		{
			this.follower.FollowPos(this.lastAlivePosition);
		}
		for (int i = 0; i < this.combatTextList.Count; i++)
		{
			CombatText.Entry entry = this.combatTextList[i];
			entry.currentTime += Time.deltaTime;
			// Expired labels return to the pool; i is decremented after RemoveAt so the entry that
			// shifted into slot i is still processed this frame.
			if (entry.currentTime >= CombatText.GetLivespanSecondsForSeverity(entry.severity))
			{
				CombatText.combatTextCache.Push(entry.label.gameObject);
				this.combatTextList.RemoveAt(i);
				i--;
			}
			else
			{
				this.UpdateCombatTextEntry(entry, i);
			}
		}
	}

	private void UpdateCombatTextEntry(CombatText.Entry entry, int i)
	{
		// Labels hold still while the scale punch plays, then drift at textFloatSpeed in
		// Direction.
		if (entry.currentTime > CombatText.GetPunchTimeForSeverity(entry.severity))
		{
			entry.label.gameObject.transform.localPosition += new Vector3(0f, this.textFloatSpeed * (float)this.Direction * Time.deltaTime, 0f);
		}
		// For any entry except the newest, adds textHurrySpeed when the target is dead or when the
		// label is less than 26 units ahead of the next newer one. Example with Up: older y 10,
		// newer y 0, gap 10 < 26, so the older label speeds up until the gap reaches 26.
		if (i != this.combatTextList.Count - 1 && (this.isDead || (this.Direction == CombatText.FloatDirection.Up && entry.label.gameObject.transform.localPosition.y - this.combatTextList[i + 1].label.gameObject.transform.localPosition.y < 26f) || (this.Direction == CombatText.FloatDirection.Down && this.combatTextList[i + 1].label.gameObject.transform.localPosition.y - entry.label.gameObject.transform.localPosition.y < 26f)))
		{
			entry.label.gameObject.transform.localPosition += new Vector3(0f, this.textHurrySpeed * (float)this.Direction * Time.deltaTime, 0f);
		}
		Color color = entry.label.color;
		float livespanSecondsForSeverity = CombatText.GetLivespanSecondsForSeverity(entry.severity);
		float fadeOutStartTimeForSeverity = CombatText.GetFadeOutStartTimeForSeverity(entry.severity);
		if (entry.severity == CombatText.Severity.Highest)
		{
			// The blend toward white is sampled at the fraction of the label's life that has
			// passed.
			color = Color.Lerp(entry.colorStart, Color.white, CombatText.textModulator.GetValue(0f, entry.currentTime / livespanSecondsForSeverity));
		}
		// Alpha ramps from 0 to 1 over the first 0.2 s (t = 0.1 gives 0.5), stays 1 until fade-out
		// start, then falls linearly to 0 at lifespan; a Normal label at t = 0.9 gives 1 - 0.1/0.2
		// = 0.5.
		if (entry.currentTime < 0.2f)
		{
			color.a = entry.currentTime / 0.2f;
		}
		else if (entry.currentTime < fadeOutStartTimeForSeverity)
		{
			color.a = 1f;
		}
		else
		{
			color.a = 1f - (entry.currentTime - fadeOutStartTimeForSeverity) / (livespanSecondsForSeverity - fadeOutStartTimeForSeverity);
		}
		entry.label.color = color;
	}

	private void OnDestroy()
	{
		this.combatTextList.Clear();
	}

	/// <summary>
	/// The getter caches the follower's target on first read; the setter forwards to the follower
	/// and renames this GameObject after the target.
	/// </summary>
	public ItemModelResponder Target
	{
		get
		{
			if (this.cachedTarget == null)
			{
				this.cachedTarget = this.follower.Target;
			}
			return this.cachedTarget;
		}
		set
		{
			if (this.follower != null)
			{
				this.follower.Target = value;
				this.cachedTarget = this.follower.Target;
			}
			base.name = "CombatText: " + value.name;
		}
	}

	public void AddCombatText(string text, CombatText.Style style, CombatText.Severity severity)
	{
		// A dying target takes no new text.
		if (this.isDying)
		{
			return;
		}
		// The first label of a new stack snaps the follower onto the target before it is placed.
		if (this.combatTextList.Count == 0 && this.follower != null)
		{
			this.follower.FollowTarget();
		}
		GameObject gameObject = CombatText.combatTextCache.Pop(base.gameObject.transform);
		if (gameObject == null)
		{
			gameObject = NGUITools.AddChild(base.gameObject, this.combatTextItemPrefab);
		}
		UILabel component = gameObject.GetComponent<UILabel>();
		component.text = text;
		CombatText.Entry entry = new CombatText.Entry
		{
			label = component,
			style = style,
			severity = severity
		};
		// Normalizes the label to 26 units tall whatever its font size: fontSize 52 gives 0.5, and
		// the severity scale then multiplies it, so Highest ends at 1.0.
		float scale = 26f / (float)component.fontSize;
		gameObject.transform.localScale = new Vector3(scale, scale, 1f);
		component.transform.localScale *= CombatText.GetScaleForSeverity(entry.severity);
		this.PunchEntryScale(entry);
		// Raises draw depth by the severity index, 0 for Low up to 3 for Highest, so larger hits
		// draw over smaller ones.
		this.SetEntryDepth(entry);
		// Every Style value, aliases included, has an entry in styleColorMap.
		entry.colorStart = CombatText.styleColorMap[style];
		component.color = entry.colorStart;
		this.combatTextList.Add(entry);
	}

	/// <summary>
	/// A null or empty key adds nothing; otherwise the localized text shows as Negative at Normal
	/// severity.
	/// </summary>
	public void AddAggroText(string aggroTextKey)
	{
		if (string.IsNullOrEmpty(aggroTextKey))
		{
			return;
		}
		this.AddCombatText(PriroRex.String(aggroTextKey), CombatText.Style.Negative, CombatText.Severity.Normal);
	}

	private void PunchEntryScale(CombatText.Entry entry)
	{
		// The punch time passed here matches the delay UpdateCombatTextEntry waits before the
		// label starts floating.
		iTween.PunchScale(entry.label.gameObject, iTween.Hash(new object[]
		{
			"amount",
			CombatText.GetPunchScaleForSeverity(entry.severity),
			"speed",
			CombatText.GetPunchTimeForSeverity(entry.severity),
			"easetype",
			iTween.EaseType.easeOutElastic
		}));
	}

	private void SetEntryDepth(CombatText.Entry entry)
	{
		entry.label.depth += (int)entry.severity;
	}

	/// <summary>
	/// Reads Target's transform here, so it needs a live target when called.
	/// </summary>
	public void OnParentDeath()
	{
		this.isDying = true;
		this.lastAlivePosition = this.Target.transform.position;
		if (this.Target.ModelObject != null)
		{
			this.lastAlivePosition.y = this.Target.ModelObject.collider.bounds.max.y + 0.5f;
		}
	}

	/// <summary>
	/// Clears both flags so following and new text resume.
	/// </summary>
	public void OnParentRevive()
	{
		this.isDead = false;
		this.isDying = false;
	}
}
