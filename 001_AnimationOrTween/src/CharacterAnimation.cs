/*
 * Drives a character's legacy Unity Animation component from movement speed, combat and emote
 * calls, and fills in clip names from clip naming conventions in the editor. Start first assigns
 * clips to layers and wrap modes, then builds a state machine over Idle, Walk, Run, Stunned and
 * Knockback. Each frame the active state's update method compares CurrentSpeed, set from outside,
 * against the speed thresholds and fires the next movement event. One-shot actions (pain, spells,
 * emotes, death) play on higher layers on top of the movement state. Die halts the per-frame
 * updates until Revive clears the dead flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using System.Linq;
using UnityEngine;

public class CharacterAnimation : MonoBehaviour
{
	public enum Event
	{
		Idle, Walk, Run, Knockback, Stunned
	}

	private enum State
	{
		Idle, Walk, Run, Knockback, Stunned
	}

	/// <summary>
	/// Fade length used for explicit cross-fades and for every blend-out when a movement state
	/// exits.
	/// </summary>
	protected const float CROSSFADE_TIME = 0.2f;

	/// <summary>
	/// Layer numbers given to clips in SetupAnimations; with the legacy Animation component, clips
	/// on higher layers take precedence over lower ones, so death (11) overrides pain (8), actions
	/// (7) and the base idle and movement loops (0 and 2).
	/// </summary>
	protected const int IdleAnimationLayer = 0;
	protected const int IdleOneShotAnimationlayer = 1;
	protected const int MovementAnimationLayer = 2;
	protected const int EmoteAnimationLayer = 3;
	protected const int ActionAnimationLayer = 5;
	protected const int SpecialActionAnimationLayer = 7;
	protected const int PainAnimationLayer = 8;
	protected const int CarryableAnimationLayer = 9;
	protected const int LegMovementAnimationLayer = 10;
	protected const int DeathAnimationLayer = 11;

	public Animation animationComponent;

	[HideInInspector]
	public string idleAnimName;
	[HideInInspector]
	public List<string> idleOneShotAnimNames;
	[HideInInspector]
	public string walkAnimName;
	[HideInInspector]
	public string runAnimName;
	[HideInInspector]
	public List<string> painAnimNames;
	[HideInInspector]
	public string deathAnimName;
	[HideInInspector]
	public string stunAnimName;
	[HideInInspector]
	public string knockbackAnimName;
	[HideInInspector]
	public List<ActionAnimationName> actionAnimations;
    [HideInInspector]
    public List<EmoteAnimationName> emoteAnimations;

	/// <summary>
	/// CurrentSpeed below this keeps or returns the character to Idle; at or above it Idle switches
	/// to Walk.
	/// </summary>
	[SerializeField]
	private float referenceIdleSpeed = 0.25f;
	
	/// <summary>
	/// Divisor that turns CurrentSpeed into walk playback rate, so moving at 1.5 plays the walk
	/// clip at normal speed.
	/// </summary>
	[SerializeField]
	private float referenceWalkSpeed = 1.5f;

	/// <summary>
	/// Divisor for run playback rate, used the same way as referenceWalkSpeed.
	/// </summary>
	[SerializeField]
	private float referenceRunSpeed = 5.0f;

	[SerializeField]
	private bool AllowIdleOneShots = true;

    /// <summary>
    /// Set by Die and cleared by Revive; while true, Update skips the state machine so no movement
    /// clip replaces the death pose.
    /// </summary>
    private bool dead = false;

	/// <summary>
	/// Divides the playback rate of walk and run, so a character scaled up 2x takes slower steps at
	/// the same speed.
	/// </summary>
	private float visualScale = 1;

    /// <summary>
    /// Countdown in seconds until the next idle one-shot; only decremented while in Idle and reset
    /// on each entry to Idle.
    /// </summary>
    private float timeToNextIdleOneShot;

    private StateMachine<State, Event> movementStateMachine;


    /// <summary>
    /// Speed threshold between Walk and Run, only used when a run clip exists.
    /// </summary>
    private float runTransitionSpeed = 3.0f;
	
	private string currentIdleAnimName;

    /// <summary>
    /// Hides the inherited member and lazily finds the Animation component, first with
    /// GetComponentInChildren and then on this object, caching it in animationComponent. It also
    /// re-enables a disabled component on every access, since a disabled one would not play
    /// anything.
    /// </summary>
    protected new Animation animation
    {
        get
        {
            if (animationComponent == null)
            {
                animationComponent = this.gameObject.GetComponentInChildren<Animation>();
                if (animationComponent == null)
                {
                    animationComponent = this.gameObject.GetComponent<Animation>();
                }
                if (animationComponent == null)
                {
                    Debug.LogError("Object " + name + " has a CharacterAnimation object but no animation component! Fix this!", this);
                }
            }

            if (animationComponent != null && !animationComponent.enabled)
            {
                Debug.LogWarning("Object " + name + " had a disabled animation component, forcing on.  (You probably want to fix this prefab.)", this);
                animationComponent.enabled = true;
            }

            return animationComponent;
        }
    }

    protected Dictionary<EmoteAnimation, string> emotes { get; private set; }


    public float CurrentSpeed { get; set; }

    public bool IsPlayingDeathAnim { get { return IsPlayingAnim(deathAnimName); } }

    /// <summary>
    /// Treats a null or empty clip name as not playing, so optional clips such as the death clip
    /// can be queried without a lookup.
    /// </summary>
    protected bool IsPlayingAnim(string anim)
    {
        if (string.IsNullOrEmpty(anim))
        {
            return false;
        }
        return this.animation.IsPlaying(anim);
    }
    
    public float VisualScale
    {
        get
        {
            return visualScale;
        }
        set
        {
            visualScale = value;
        }
    }

    public virtual Weapon.AnimType CurrentWeaponAnimType
    {
        get
        {
            return Weapon.AnimType.Attack_Melee_1H;
        }
    }

    public float RunTransitionSpeed
    {
        get 
        { 
            return runTransitionSpeed; 
        } 
        set 
        { 
            runTransitionSpeed = value; 
        } 
    }

    private bool HasRunAnimation
    {
        get
        {
            return !string.IsNullOrEmpty(runAnimName);
        }
    }

    /// <summary>
    /// Lets outside code push a movement event; calls made before Start has built the state machine
    /// are logged and dropped.
    /// </summary>
    public void TriggerEvent(Event e)
    {
        if (this.movementStateMachine == null)
        {
            Debug.LogWarning("movement state machine on " + name + " has not been initialized yet!  Tried to trigger event " + e, this);
            return;
        }

        this.movementStateMachine.Event(e);
    }

	/// <summary>
	/// SetupAnimations must run before the state machine is built, because it fills the stun and
	/// knockback fallbacks that the state enter methods play. Run states and events are only
	/// registered when a run clip exists; UpdateIdle and UpdateWalk check HasRunAnimation before
	/// firing Run for the same reason.
	/// </summary>
	protected virtual void Start()
	{
		SetupAnimations();
        
		movementStateMachine = new StateMachine<State,Event>();

        movementStateMachine.SetupState(State.Idle, EnterIdle, null, UpdateIdle);
		movementStateMachine.SetupState(State.Walk, EnterWalk, ExitWalk, UpdateWalk);
		if (HasRunAnimation)
		{
			movementStateMachine.SetupState(State.Run, EnterRun, ExitRun, UpdateRun);
		}
        movementStateMachine.SetupState(State.Stunned, EnterStunned, ExitStunned, null);
        movementStateMachine.SetupState(State.Knockback, EnterKnockback, ExitKnockback, null);

		// A transition keyed on a null source state is registered next to the one from Idle; the
		// Idle event at the end of Start is the first event fired.
		movementStateMachine.SetupEvent(Event.Idle, null, State.Idle, null);
		movementStateMachine.SetupEvent(Event.Idle, State.Idle, State.Idle, null);
		movementStateMachine.SetupEvent(Event.Idle, State.Walk, State.Idle, null);
        movementStateMachine.SetupEvent(Event.Idle, State.Stunned, State.Idle, null);
        movementStateMachine.SetupEvent(Event.Idle, State.Knockback, State.Idle, null);
        if (HasRunAnimation)
		{
			movementStateMachine.SetupEvent(Event.Idle, State.Run, State.Idle, null);
		}

		movementStateMachine.SetupEvent(Event.Walk, State.Idle, State.Walk, null);
		// Walk-to-Walk and Run-to-Run transitions are registered only to log a warning when they
		// happen.
		movementStateMachine.SetupEvent(Event.Walk, State.Walk, State.Walk, delegate() { Debug.LogWarning("MovementStateMachine: State walk transitioning to state walk!", this); });
        movementStateMachine.SetupEvent(Event.Walk, State.Stunned, State.Walk, null);
        movementStateMachine.SetupEvent(Event.Walk, State.Knockback, State.Walk, null);
		if (HasRunAnimation)
		{
			movementStateMachine.SetupEvent(Event.Walk, State.Run, State.Walk, null);
		}

		if (HasRunAnimation)
		{
			movementStateMachine.SetupEvent(Event.Run, State.Idle, State.Run, null);
			movementStateMachine.SetupEvent(Event.Run, State.Walk, State.Run, null);
			movementStateMachine.SetupEvent(Event.Run, State.Run, State.Run, delegate() { Debug.LogWarning("MovementStateMachine: State run transitioning to state run!", this); });
            movementStateMachine.SetupEvent(Event.Run, State.Stunned, State.Run, null);
            movementStateMachine.SetupEvent(Event.Run, State.Knockback, State.Run, null);
		}

        // Stunned and Knockback can be entered from any state, including themselves, and leave
        // through the Idle, Walk or Run events.
        movementStateMachine.SetupEvent(Event.Stunned, State.Idle, State.Stunned, null);
        movementStateMachine.SetupEvent(Event.Stunned, State.Walk, State.Stunned, null);
        movementStateMachine.SetupEvent(Event.Stunned, State.Knockback, State.Stunned, null);
        movementStateMachine.SetupEvent(Event.Stunned, State.Stunned, State.Stunned, null);
        if (HasRunAnimation)
		{
            movementStateMachine.SetupEvent(Event.Stunned, State.Run, State.Stunned, null);
		}

        movementStateMachine.SetupEvent(Event.Knockback, State.Idle, State.Knockback, null);
        movementStateMachine.SetupEvent(Event.Knockback, State.Walk, State.Knockback, null);
        movementStateMachine.SetupEvent(Event.Knockback, State.Stunned, State.Knockback, null);
        movementStateMachine.SetupEvent(Event.Knockback, State.Knockback, State.Knockback, null);
        if (HasRunAnimation)
        {
            movementStateMachine.SetupEvent(Event.Knockback, State.Run, State.Knockback, null);
        }

		movementStateMachine.Event(Event.Idle);
	}

	void Update()
	{
		if (!dead)
		{
			movementStateMachine.Update();
		}
	}

	/// <summary>
	/// Subscribes to the item's weapon animation type so subclasses react in
	/// OnItemWeaponAnimTypeChanged; pair with RemoveItemObservers on the same item to unsubscribe.
	/// </summary>
	public void InitializeWithItem(Item item)
	{
		if (item == null)
		{
			Debug.LogError("item == null", this);
			return;
		}

		item.WeaponAnimType.AddObserver(this.OnItemWeaponAnimTypeChanged);

        this.OnInitializedWithItem(item);
	}

    protected virtual void OnInitializedWithItem(Item item)
    {
    }

	public void RemoveItemObservers(Item item)
	{
		item.WeaponAnimType.RemoveObserver(this.OnItemWeaponAnimTypeChanged);
	}

	protected virtual void OnItemWeaponAnimTypeChanged(Item item)
	{
    }

    /// <summary>
    /// Setting a new idle clip cross-fades to it only if it is not already playing, so reassigning
    /// the same clip leaves it running.
    /// </summary>
    protected string CurrentIdleAnimName
    {
        get { return currentIdleAnimName; }
        set
        {
            if (!this.IsPlayingAnim(value))
            {
                this.animation.CrossFade(value, CROSSFADE_TIME);
            }
            currentIdleAnimName = value;
        }
    }

    /// <summary>
    /// Random gap of 6 to 12 seconds between idle one-shots.
    /// </summary>
    float GetNewOneShotIdleTime()
    {
        return UnityEngine.Random.Range(6f, 12f);
    }

    void EnterIdle()
    {
        // we use crossfade all the time so that we can overlap different animations and have them look correct
        this.animation.CrossFade(CurrentIdleAnimName);

        timeToNextIdleOneShot = this.GetNewOneShotIdleTime();
    }

    protected virtual List<string> GetPotentialOneShotIdleAnimNames()
    {
        return this.idleOneShotAnimNames;
    }

    /// <summary>
    /// Only counts down when one-shots are allowed and the candidate list is non-empty. When it
    /// reaches zero, a random clip plays and the next wait adds the clip's length, e.g. a 2.5 s
    /// clip and a roll of 8 give 10.5 s. A name with no matching clip is removed from the list,
    /// which by default is idleOneShotAnimNames itself, so it is not picked again.
    /// </summary>
    void UpdateIdle()
    {
        if (AllowIdleOneShots)
        {
            var idleAnims = GetPotentialOneShotIdleAnimNames();
            if (idleAnims.Count > 0)
            {
                timeToNextIdleOneShot -= Time.deltaTime;
                if (timeToNextIdleOneShot <= 0)
                {
                    //pick random idle one shot anim
                    var candidateClipName = Util.RandomElement<string>(idleAnims);
                    var clip = animation[candidateClipName];
                    if (clip != null)
                    {
                        this.animation.CrossFade(clip.name);
                        //reset time to next one shot
                        timeToNextIdleOneShot = GetNewOneShotIdleTime() + clip.length;
                    }
                    else
                    {
                        //requested clip is missing, can't continue, skip for now, remove it from list, and log warning
                        Debug.LogWarning(this.name + " doesn't have an idle one shot clip named " + candidateClipName + ", removing", this);
                        idleAnims.Remove(candidateClipName);
                        timeToNextIdleOneShot = GetNewOneShotIdleTime();
                    }
                }
            }
        }

        // Idle goes to Run at speed at least RunTransitionSpeed, so with the defaults a speed of 3
        // goes straight to Run and 1 goes to Walk.
        if (this.HasRunAnimation && this.CurrentSpeed >= RunTransitionSpeed)
        {
            movementStateMachine.Event(Event.Run);

        }
        else if (this.CurrentSpeed >= referenceIdleSpeed)
        {
            movementStateMachine.Event(Event.Walk);
        }
    }

	protected virtual void EnterWalk()
	{
		animation.CrossFade(walkAnimName);
	}

	/// <summary>
	/// Overridable so subclasses can spread the rate over more clips than the single walk clip.
	/// </summary>
	protected virtual void UpdateWalkSpeed(float speed)
	{
		animation[walkAnimName].speed = speed;
	}

	/// <summary>
	/// Playback rate is CurrentSpeed / referenceWalkSpeed / VisualScale; e.g. speed 3 at scale 1
	/// plays at 2x, and at scale 2 at 1x. Walk only moves to Run when speed is strictly above the
	/// threshold, so exactly 3 stays in Walk, unlike in UpdateIdle.
	/// </summary>
	void UpdateWalk()
	{
		UpdateWalkSpeed(CurrentSpeed / referenceWalkSpeed * (1.0f / VisualScale));
		if (HasRunAnimation && CurrentSpeed > RunTransitionSpeed)
		{
			movementStateMachine.Event(Event.Run);
		}
		else if (CurrentSpeed < referenceIdleSpeed)
		{
			movementStateMachine.Event(Event.Idle);
		}
	}

	/// <summary>
	/// Fades the walk clip's weight to zero rather than stopping it, so it blends with whatever the
	/// next state cross-fades in.
	/// </summary>
	protected virtual void ExitWalk()
	{
		animation.Blend(walkAnimName, 0, CROSSFADE_TIME);
	}

	protected virtual void EnterRun()
	{
		animation.CrossFade(GetRunAnimName());
	}

	protected virtual void UpdateRunSpeed(float speed)
	{
		animation[GetRunAnimName()].speed = speed;
	}

	/// <summary>
	/// Same rate formula as walking but against referenceRunSpeed; speed 5 at scale 1 plays at 1x.
	/// Idle is checked first, so a sudden drop below 0.25 skips Walk.
	/// </summary>
	void UpdateRun()
	{
		UpdateRunSpeed(CurrentSpeed / referenceRunSpeed * (1.0f / VisualScale));

		if (CurrentSpeed < referenceIdleSpeed)
		{
			movementStateMachine.Event(Event.Idle);
		}
		else if (CurrentSpeed < RunTransitionSpeed)
		{
			movementStateMachine.Event(Event.Walk);
		}
	}

	protected virtual void ExitRun()
	{
		animation.Blend(GetRunAnimName(), 0, CROSSFADE_TIME);
	}

    protected virtual void EnterStunned()
    {
        this.animation.CrossFade(this.stunAnimName);
    }

    protected virtual void ExitStunned()
    {
        this.animation.Blend(this.stunAnimName, 0, CROSSFADE_TIME);
    }

    protected virtual void EnterKnockback()
    {
        this.animation.CrossFade(this.knockbackAnimName);
    }

    protected virtual void ExitKnockback()
    {
        this.animation.Blend(this.knockbackAnimName, 0, CROSSFADE_TIME);
    }

    /// <summary>
    /// Overridable so subclasses can pick a different run clip; EnterRun, UpdateRunSpeed and
    /// ExitRun all go through it.
    /// </summary>
    protected virtual string GetRunAnimName()
    {
        return runAnimName;
    }

    /// <summary>
    /// The base version throws, so any subclass that can reach CastSpell's fallback must override
    /// it.
    /// </summary>
    public virtual void DoAttack()
    {
		throw new System.NotImplementedException("fake abstract method, needs actual implementation in derived classes");
    }

    /// <summary>
    /// Cross-fades to the death clip while stopping every other clip, then invokes the callback
    /// after the clip's length through a coroutine. Without a death clip all animation stops and
    /// the callback runs at once. In both cases dead is set last, which freezes the movement state
    /// machine.
    /// </summary>
    public void Die(Action callback = null)
    {
        if (!string.IsNullOrEmpty(deathAnimName))
        {
            this.animation.CrossFade(deathAnimName, CROSSFADE_TIME, PlayMode.StopAll);
            if (callback != null)
            {
                AnimationClip clip = animation.GetClip(deathAnimName);
                this.StartCoroutine(this.CoDelayedAnimationCompletionDelegate(callback, clip.length));
            }
        }
        else
        {
            this.animation.Stop();
            Debug.LogWarning("No death animation found", this);
            if (callback != null)
            {
                callback();
            }
        }

        this.dead = true;
    }

    /// <summary>
    /// Waits for the given number of seconds and then runs the callback; used so Die's callback
    /// fires when the death clip ends.
    /// </summary>
    IEnumerator CoDelayedAnimationCompletionDelegate(Action callback, float delay)
    {
        yield return new WaitForSeconds(delay);
        callback();
    }

    /// <summary>
    /// Calls EnterIdle directly, so the idle cross-fade and the one-shot timer reset run without a
    /// state machine event.
    /// </summary>
    public void Revive()
    {
        dead = false;
        if (this.IsPlayingAnim(deathAnimName))
        {
            this.animation.Stop(deathAnimName);
        }
		EnterIdle();
    }
	
	/// <summary>
	/// Plays a random pain clip as a queued cross-fade with PlayNow, so it starts at once on the
	/// pain layer over the current movement; no pain clips means no effect.
	/// </summary>
	public void Pain()
	{
		if (painAnimNames == null || painAnimNames.Count == 0)
		{
			return;
		}
		var chosenClipName = Util.RandomElement<string>(painAnimNames);
		if (string.IsNullOrEmpty(chosenClipName))
		{
			Debug.LogWarning("Empty string set for pain animation name on " + name, this);
			return;
		}
		animation.CrossFadeQueued(chosenClipName, CROSSFADE_TIME, QueueMode.PlayNow);
	}

    /// <summary>
    /// Flattens every entry whose action matches, so several entries for the same action merge into
    /// one pool. The result is lazy and is enumerated again on each use.
    /// </summary>
    public IEnumerable<string> GetAnimNamesForActionEffectAnimation(ActionEffectAnimation action)
    {
        return actionAnimations
            .Where(x => x.action == action)
            .SelectMany(x => x.animNames);
    }

    /// <summary>
    /// Spells with this specific Id return without playing anything.
    /// </summary>
    public void CastSpell(SpellDefinition spell)
    {
        if (spell.Id == -985158827)
        {
            return;
        }

        // A targeted spell with no clips of its own falls back to the generic Spell clips; other
        // action types have no fallback.
        var anims = GetAnimNamesForActionEffectAnimation(spell.Animation).ToList();
        if (anims.Count == 0 && spell.Animation == ActionEffectAnimation.SpellTargeted)
        {
            // fall back to the more general spell animation
            anims = GetAnimNamesForActionEffectAnimation(ActionEffectAnimation.Spell).ToList();
        }

        if (anims.Count == 0)
        {
            Debug.LogWarning("No action animation set for " + spell.Animation + " on " + name + ".  Tried to cast " + spell.Name, this);

            // do this as a hack so that stationary things that don't have anims can still do the action.
            // may also work for things that have animations with strange names.
            DoAttack();
            return;
        }

        var clipName = Util.RandomElement(anims);
        if (string.IsNullOrEmpty(clipName))
        {
            Debug.LogWarning("empty animation name specified for action " + spell.Animation + " on " + name + ".  Tried to cast " + spell.Name, this);

            DoAttack();
            return;
        }

        // Same queued PlayNow cross-fade as Pain, so the spell clip starts immediately over the
        // movement layers.
        this.animation.CrossFadeQueued(clipName, CROSSFADE_TIME, QueueMode.PlayNow);
    }

    /// <summary>
    /// Needs SetupAnimations to have built the emotes map. TryGetValue leaves clipName null on a
    /// miss, so the null-or-empty check covers both an unmapped emote and an empty name.
    /// </summary>
    public void Emote(EmoteAnimation emoteAnim)
    {
        if (this.animation == null || emotes == null)
        {
            Debug.LogError("Character Animation is not initalized yet. Cannot emote =(");
            return;
        }

        string clipName;
        emotes.TryGetValue(emoteAnim, out clipName);
        if (String.IsNullOrEmpty(clipName))
        {
            Debug.LogWarning("Could not find emote anim for: " + emoteAnim);
            return;
        }
        AnimationState clip = this.animation[clipName];
        if (clip == null)
        {
            Debug.LogWarning("Clip does not exist for anim: " + clipName + " [" + emoteAnim + "]");
            return;
        }

        this.animation.CrossFade(clipName);
    }
    
    /// <summary>
    /// Without walk and idle clips the component disables itself and the rest of the setup is
    /// skipped. Missing stun and knockback names fall back to idle, or to run for knockback when a
    /// run clip exists, so those states always have something to play.
    /// </summary>
    protected virtual void SetupAnimations()
    {
        if (string.IsNullOrEmpty(walkAnimName) || string.IsNullOrEmpty(idleAnimName))
        {
            Debug.LogError(this.name + " needs a walk or run idle anim name to work properly, disabling for now");
            this.enabled = false;
            return;
        }
        if (string.IsNullOrEmpty(stunAnimName))
        {
            stunAnimName = idleAnimName;
        }
        if (string.IsNullOrEmpty(knockbackAnimName))
        {
            if (HasRunAnimation)
            {
                knockbackAnimName = runAnimName;
            }
            else
            {
                knockbackAnimName = idleAnimName;
            }
        }

        SetBaseLoopingAnimProperties(idleAnimName);
        SetBaseMovementAnimProperties(walkAnimName);
        SetBaseMovementAnimProperties(runAnimName);
        SetAnimsToLayer(idleOneShotAnimNames, CharacterAnimation.IdleOneShotAnimationlayer);
        SetAnimsToLayer(painAnimNames, CharacterAnimation.PainAnimationLayer);
        SetAnimToLayer(deathAnimName, CharacterAnimation.DeathAnimationLayer);
        
        // Every action clip goes to the special action layer regardless of which action it belongs
        // to.
        foreach (var n in actionAnimations.SelectMany(x => x.animNames))
        {
            SetAnimToLayer(n, CharacterAnimation.SpecialActionAnimationLayer);
        }
        // Syncing the idle and movement layers keeps the clips in each layer in step while they
        // blend during transitions.
        animation.SyncLayer(CharacterAnimation.IdleAnimationLayer);
        animation.SyncLayer(CharacterAnimation.MovementAnimationLayer);
        // Goes through the property setter, which starts the idle clip.
        this.CurrentIdleAnimName = idleAnimName;

        // The first clip listed for an emote wins; later duplicates only produce a warning.
        emotes = new Dictionary<EmoteAnimation, string>();
        foreach (var e in this.emoteAnimations)
        {
            if (emotes.ContainsKey(e.action))
            {
                Debug.LogWarning("item " + this.name + " already has an emote animation defined for emote " + e.action, this);
            }
            else
            {
                emotes.Add(e.action, e.animName);
            }
        }
        SetAnimsToLayer(emotes.Values.ToList(), EmoteAnimationLayer);
    }
    
    /// <summary>
    /// Puts a clip on the idle layer as a loop; empty or unknown names are skipped by the helpers
    /// below.
    /// </summary>
    protected void SetBaseLoopingAnimProperties(string animName)
    {
            SetAnimToLayer(animName, CharacterAnimation.IdleAnimationLayer);
            SetAnimWrapMode(animName, WrapMode.Loop);
    }

    protected void SetBaseMovementAnimProperties(string animName)
    {
        SetAnimToLayer(animName, CharacterAnimation.MovementAnimationLayer);
        SetAnimWrapMode(animName, WrapMode.Loop);
    }

    /// <summary>
    /// A null list is ignored, so optional lists such as pain or one-shot names may be left unset.
    /// </summary>
    protected void SetAnimsToLayer(IList<string> animNameList, int layer)
    {
        if (animNameList == null)
        {
            return;
        }
        foreach (var animName in animNameList)
        {
            SetAnimToLayer(animName, layer);
        }
    }

    /// <summary>
    /// Empty names return silently; names that have no clip in the Animation component log a
    /// warning and are skipped.
    /// </summary>
    protected void SetAnimToLayer(string animName, int layer)
    {
        if (string.IsNullOrEmpty(animName))
        {
            return;
        }
        if (this.animation[animName] == null)
        {
            Debug.LogWarning("unset animation on " + this.name + ": " + animName, this);
            return;
        }

        this.animation[animName].layer = layer;
    }

    protected void SetAnimWrapMode(string animName, WrapMode wrapMode)
    {
        if (string.IsNullOrEmpty(animName))
        {
            return;
        }
        if (this.animation[animName] == null)
        {
            Debug.LogWarning("unset animation on " + this.name + ": " + animName, this);
            return;
        }
        this.animation[animName].wrapMode = wrapMode;
    }
    
    /// <summary>
    /// True only if the clip name contains every given fragment, ignoring case; an empty fragment
    /// list throws instead of returning a vacuous result.
    /// </summary>
    protected static bool ClipNameMatchesAll(AnimationState clip, params string[] matchingNames)
    {
        if (matchingNames == null || matchingNames.Length == 0)
        {
            throw new InvalidOperationException("You need to specify some matching names for this method");
        }
        foreach (var n in matchingNames)
        {
            if (!Util.Contains(clip.name, n, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True if the clip name contains at least one fragment, ignoring case; also throws on an empty
    /// fragment list.
    /// </summary>
    protected static bool ClipNameMatchesAny(AnimationState clip, params string[] matchingNames)
    {
        if (matchingNames == null || matchingNames.Length == 0)
        {
            throw new InvalidOperationException("You need to specify some matching names for this method");
        }
        foreach (var n in matchingNames)
        {
            if (Util.Contains(clip.name, n, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Editor-only reset before auto-population; lists are cleared in place rather than replaced,
    /// and emote mappings are left as they are.
    /// </summary>
    protected virtual void ClearSetAnimations()
    {
        if (Application.isPlaying)
        {
            throw new InvalidOperationException("Should not call AutoPopulateFromAnimationComponent during the game");
        }

        this.idleAnimName = null;
        if (this.idleOneShotAnimNames != null)
        {
            this.idleOneShotAnimNames.Clear();
        }

        this.walkAnimName = null;
        this.runAnimName = null;
        this.deathAnimName = null;
        this.knockbackAnimName = null;
        this.stunAnimName = null;
        if (this.painAnimNames != null)
        {
            this.painAnimNames.Clear();
        }

        if (this.actionAnimations != null)
        {
            this.actionAnimations.Clear();
        }
    }

    /// <summary>
    /// Creates the lists that auto-population appends to, keeping any existing ones.
    /// </summary>
    protected virtual void InitializeContainersForAutoPopulation()
    {
        if (this.idleOneShotAnimNames == null)
        {
            this.idleOneShotAnimNames = new List<string>();
        }
        if (this.painAnimNames == null)
        {
            this.painAnimNames = new List<string>();
        }
        if (this.actionAnimations == null)
        {
            this.actionAnimations = new List<ActionAnimationName>();
        }
    }

    protected virtual void VerifyAutoPopulatedAnimations()
    {
    }

    /// <summary>
    /// Editor-only: classifies every clip in the Animation component by name fragments, in order,
    /// and the first matching branch wins. Order matters: a clip containing both "walk" and "pain"
    /// becomes the walk clip, and "nontargeted" must be tested before "targeted" because it
    /// contains it. For single clips such as walk, run or death the last match overwrites earlier
    /// ones.
    /// </summary>
    public void AutoPopulateFromAnimationComponent()
    {
        if (Application.isPlaying)
        {
            throw new InvalidOperationException("Should not call AutoPopulateFromAnimationComponent during the game");
        }

        this.ClearSetAnimations();
        this.InitializeContainersForAutoPopulation();

        foreach (AnimationState clip in animation)
        {
            // clip types that can be set
            // ignore case
            // common (for all character animations)
            if (CharacterAnimation.ClipNameMatchesAll(clip, "walk"))
            {
                walkAnimName = clip.name;
            }
            else if (CharacterAnimation.ClipNameMatchesAll(clip, "run") && !CharacterAnimation.ClipNameMatchesAny(clip, "rock", "top"))
            {
                runAnimName = clip.name;
            }
            else if (CharacterAnimation.ClipNameMatchesAll(clip, "pain"))
            {
                this.painAnimNames.Add(clip.name);
            }
            else if (CharacterAnimation.ClipNameMatchesAny(clip, "death"))
            {
                this.deathAnimName = clip.name;
            }
            else if (CharacterAnimation.ClipNameMatchesAny(clip, "stun"))
            {
                this.stunAnimName = clip.name;
            }
            else if (CharacterAnimation.ClipNameMatchesAny(clip, "knock"))
            {
                // this generally won't autopopulate, do it manually
                this.knockbackAnimName = clip.name;
            }
            else if (CharacterAnimation.ClipNameMatchesAll(clip, "idle"))
            {
                // try global checks.
                bool success = TryAssigningIdleAnimClip(clip);
                if (!success)
                {
                    // generic types
                    if (CharacterAnimation.ClipNameMatchesAny(clip, "oneshot"))
                    {
                        this.idleOneShotAnimNames.Add(clip.name);
                    }
                    else if (!string.IsNullOrEmpty(idleAnimName))
                    {
                        Debug.LogWarning("multiple \"idle\" anims found?, currently " + idleAnimName + ", found " + clip.name, this);
                    }
                    else
                    {
                        idleAnimName = clip.name;
                    }
                }
            }
            else if (CharacterAnimation.ClipNameMatchesAll(clip, "spell", "nontargeted"))
            {
                this.AddActionEffectAnimation(ActionEffectAnimation.SpellNonTargeted, clip.name);
            }
            else if (CharacterAnimation.ClipNameMatchesAll(clip, "spell", "targeted"))
            {
                this.AddActionEffectAnimation(ActionEffectAnimation.Spell, clip.name);
            }
            else
            {
                // try global checks.
                bool success = TryAssigningAnimClip(clip);
                if (!success)
                {
                    // other uncategorized animations
                    Debug.LogWarning("Unknown animation on " + this.name + ": " + clip.name + ", not hooked up automatically", this);
                }
            }
        }

        // Subclass checks run before the idle, walk and death warnings.
        this.VerifyAutoPopulatedAnimations();

        WarnForEmptyRequiredAnimations(idleAnimName, "idle");
        WarnForEmptyRequiredAnimations(walkAnimName, "walk");
        WarnForEmptyRequiredAnimations(deathAnimName, "death");
    }

    /// <summary>
    /// Finds or creates the single entry for this action type and appends the clip name, creating
    /// its list if needed.
    /// </summary>
    protected void AddActionEffectAnimation(ActionEffectAnimation actionAnimationType, string clipName)
    {
        var anim = this.actionAnimations.FirstOrDefault(x => x.action == actionAnimationType);
        if (anim == null)
        {
            anim = new ActionAnimationName
            {
                action = actionAnimationType
            };
            this.actionAnimations.Add(anim);
        }
        if (anim.animNames == null)
        {
            anim.animNames = new List<string>();
        }
        anim.animNames.Add(clipName);
    }

    /// <summary>
    /// The base version throws, so auto-population only works on subclasses that override both
    /// TryAssigning methods.
    /// </summary>
    protected virtual bool TryAssigningIdleAnimClip(AnimationState clip)
    {
        throw new System.NotImplementedException("fake abstract method, needs actual implementation in derived classes");
    }

    protected virtual bool TryAssigningAnimClip(AnimationState clip)
    {

        throw new System.NotImplementedException("fake abstract method, needs actual implementation in derived classes");
    }


    protected void WarnForEmptyRequiredAnimations(string inputString, string typeString)
    {
        if (string.IsNullOrEmpty(inputString))
        {
            Debug.LogWarning(this.name + " doesn't have a(n) " + typeString + " animation, won't work in game", this);
        }
    }

    /// <summary>
    /// Warns once if the list is empty or if any entry is null or empty.
    /// </summary>
    protected void WarnForEmptyRequiredAnimations(IList<string> inputStringArray, string typeString)
    {
        bool allGood = true;
        
        if (inputStringArray.Count == 0)
        {
            allGood = false;
        }
        
        foreach (var s in inputStringArray)
        {
            if (string.IsNullOrEmpty(s))
            {
                allGood = false;
            }
        }

        if (!allGood)
        {
            Debug.LogWarning(this.name + " has none or invalid animations for animation type " + typeString + ", won't work in game", this);
        }
    }

}
