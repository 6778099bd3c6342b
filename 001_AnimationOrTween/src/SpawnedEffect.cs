/*
 * Controls one part of an EffectComplex: its delay, power-tier scaling, lifetime and death.
 * PreProcess caches the particle system and the Attachable. It sets hasAnimSequence when a
 * particle system, AnimationSequence, TargetedMotion or TrailRenderer is present; without one,
 * OnComplexAwake marks the effect Dead at once. Init adds the complex delay and scales the effect
 * once by power tier. Fire then either destroys the object below minimumPowerTier, waits out the
 * delay, or starts the animation and particles. Update ages the effect, kills it after KillTime,
 * and sets Dead once its particle system has played and stopped; EffectComplex polls that flag.
 */
using UnityEngine;

[AddComponentMenu("Effects/Spawned Effect")]
public class SpawnedEffect : MonoBehaviour {

    [SerializeField] private float initialDelay;
    [SerializeField]
    [Tooltip("If the power tier is below this, this object is destroyed on Fire()")]
    [Range(0f, 2f)]
    private int minimumPowerTier;

    /// <summary>
    /// Stays 0 until Init runs, so firing before Init destroys any effect whose minimumPowerTier is
    /// above 0.
    /// </summary>
    private int currentPowerTier = 0;
    
    private float delayTimer;
    private float age;
    private bool dying;
    private bool fired;
    private bool targetHasBeenSet;
    private bool hasScaled;
    
    [SerializeField] private ParticleSystem cachedParticleSystem;
    
    public bool wasComponentAdded;
    
    [SerializeField]
    private bool hasAnimSequence;
    public bool hasAttachableComponent;
    public Attachable attachableComponent;

    [SerializeField] private float scalerSizeWiden = 1f;
    [SerializeField] private float scalerSpeedWiden = 1f;
    [SerializeField] private bool useTierScaling = true;
    /// <summary>
    /// Tier 0 scales toward 0.75 / widen and tier 2 toward 1.25 * widen; with widen 1, tier 1
    /// scales by 1.0.
    /// </summary>
    private Vector2 scalerRange = new Vector2(0.75f, 1.25f);

    [SerializeField]
    private float killTime = -1;
    
    public float KillTime { 
        get { return killTime; }
        set {
            // Only the first positive value is accepted; later assignments are ignored once
            // killTime is positive.
            if(killTime <= 0f) {
                killTime = value;
            }
        }
    }
    
    public bool Dead { get; private set; }
    
    public Transform CachedTransform { get; private set; }

    public void PreProcess() {
        cachedParticleSystem = transform.GetComponent<ParticleSystem>();
        AnimationSequence seq = GetComponent<AnimationSequence>();
        TargetedMotion tmotion = GetComponent<TargetedMotion>();
        TrailRenderer traile = GetComponent<TrailRenderer>();
        if(cachedParticleSystem == null && seq == null && tmotion == null && traile == null) {
            hasAnimSequence = false;
        }
        else {
            hasAnimSequence = true;
        } 
        attachableComponent = GetComponent<Attachable>();
        hasAttachableComponent = attachableComponent != null;
    }

    void Awake() {
        CachedTransform = transform;
    }

    public void OnComplexAwake() {
        if (!hasAnimSequence) {
            Debug.LogWarning("particle effect child " + name + " doesn't have an anim sequence, a particle system, a targeted motion component, or a trail renderer -- won't know when to be cleaned up", this);
            Dead = true;
        }
    }

    private void DoScaling(int powerTier) {
        currentPowerTier = powerTier;
        if (hasScaled || wasComponentAdded || !useTierScaling) {
            return;
        }
        // Example: tier 1 gives lerp 0.5; with scalerSizeWiden 2 this is Lerp(0.375, 2.5, 0.5) =
        // 1.4375.
        float lerp = Mathf.Clamp01(powerTier / 2f);
        if(cachedParticleSystem != null) {
            cachedParticleSystem.startSize       *= Mathf.Lerp(scalerRange.x * (1 / scalerSizeWiden), scalerRange.y * scalerSizeWiden, lerp);
            cachedParticleSystem.startSpeed      *= Mathf.Lerp(scalerRange.x * (1 / scalerSpeedWiden), scalerRange.y * scalerSpeedWiden, lerp);
        }
        else {
            CachedTransform.localScale           *= Mathf.Lerp(scalerRange.x * (1 / scalerSizeWiden), scalerRange.y * scalerSizeWiden, lerp);
        }

        // Later Init calls return early, so scaling never compounds.
        hasScaled = true;
    }
    
    public void Init(float delay, int powerTier) {
        // Delays add up: the serialized delay plus the complex's delayAll.
        initialDelay += delay;
        DoScaling(powerTier);
    }

    void Update() {
        
        if(Dead) return;
        
        age += Time.deltaTime;
            
        // Fire sets delayTimer and clears initialDelay. Once the countdown drops below zero, the
        // next frame calls Fire again, which then starts the effect. Example: 0.5 with 0.2 s
        // frames goes to 0.3, 0.1, -0.1, and it fires on the following frame.
        if(delayTimer > 0f) {
            delayTimer -= Time.deltaTime;
        }
        else if(delayTimer < 0f) {
            Fire();
        }
            
        // Fire resets age, so the lifetime counts from the last Fire and not from spawn.
        if(IsLifeOver() && !dying)
            Kill();
                
        if(cachedParticleSystem != null)  {
            var isAlive = cachedParticleSystem.IsAlive(true);
            // Waiting for the system to be seen alive keeps a system that has not started yet from
            // being counted as finished.
            if(!fired && isAlive) {
                fired = true;
            }
            if(fired && !isAlive) {
                Dead = true;
            }
        }
    }

    private bool IsLifeOver() {
        return KillTime > 0f && age > KillTime;
    }
    
    public void SetTarget(GameObject target, float speed) {
        var tmotion = GetComponent<TargetedMotion>();
        if(tmotion == null) {
            return;
        }
        tmotion.InitTarget(target, speed);
        // The travel time becomes the lifetime only if no positive KillTime was set before.
        KillTime = tmotion.TotalTimeToTarget;
        targetHasBeenSet = true;
    }
    
    public bool ExpectsTarget() {
        return GetComponent<TargetedMotion>() != null;
    }

    public void Fire() {
        if (currentPowerTier < minimumPowerTier) {
            KillImmediate();
            return;
        }
        delayTimer = 0f;
        age = 0f;
            
        if (initialDelay > 0f) {
            delayTimer = initialDelay;
            initialDelay = 0f;
            return;
        }
        // A targeted effect without a target is killed and marked Dead at once, so the complex can
        // clean up.
        if(ExpectsTarget() && !targetHasBeenSet) {
            Debug.LogWarning("spawned effect " + name + " expects a target but one has not been set, setting to dead", this);
            Kill();
            Dead = true;
            return;
        }
        AnimationSequence animSeq = GetComponent<AnimationSequence>();
    
        if(animSeq != null) {
            animSeq.StartSequence(KillTime);
        }
    
        if(particleSystem != null) {
            // The false argument plays only this system, not child systems.
            particleSystem.Play(false);
        }
    }
    

    public void Kill() {
        dying = true;
        // Detaching means destroying the complex no longer takes this object with it.
        transform.parent = null;
        
        AnimationSequence animSeq = GetComponent<AnimationSequence>();
        if(animSeq != null) {
            animSeq.Kill();
        }
        
        if(cachedParticleSystem != null) {
            // allow the particle system to die on its own.
            Util.DestroyAndDetachParticleEmittersRecursively(transform);
        }
        else if(animSeq == null) {
            // Objects with neither a particle system nor an animation sequence are handed to the
            // same cleanup call; those with only a sequence rely on animSeq.Kill.
            Util.DestroyAndDetachParticleEmittersRecursively(transform);
        }
    }

    private void KillImmediate() {
        // Disabling stops Update from running again before the deferred Destroy completes.
        enabled = false;
        Destroy(gameObject);
    }
}
