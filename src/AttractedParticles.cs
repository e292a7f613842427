/*
 * Emits a burst of particles one at a time and pulls each toward a moving transform or a fixed
 * point, firing callbacks as they land. Set scales size and lifetime, maps large amounts to a
 * smaller particle count through a curve, then starts the emission coroutine and, when a
 * destination exists, the attraction coroutine. The two coroutines share emissionRoutineDone and
 * intentionAmount: emission counts particles emitted, and attraction compares that count with the
 * live particles each frame, so every particle that has vanished counts as a hit. When nothing is
 * left alive, the last-hit callback runs and the object despawns once the system is fully dead.
 */
using System.Collections;
using UnityEngine;

public class AttractedParticles : SpawnableProp
{
    [SerializeField]
    private AnimationCurve emissionDelayCurve;
    [SerializeField]
    private AnimationCurve attractionPowerCurve;
    [SerializeField]
    private AnimationCurve amountToParticleCount;
    private EventHandler onParticleHit;
    private EventHandler onLastParticleHit;
    private EventHandler onParticleSpawn;
    public delegate void EventHandler();

    private Transform target;
    private Vector3 targetPosition;
    private bool emissionRoutineDone;
    private int intentionAmount;

    /// <summary>
    /// Prefers the live transform so a moving target is tracked; otherwise the stored point is
    /// used.
    /// </summary>
    Vector3 position { get { return target != null ? target.position : targetPosition; } }
    public float StartSizeDefault { get; private set; }
    public ParticleSystem ParticleSystem { get; private set; }

    override protected void Awake()
    {
        base.Awake();
        ParticleSystem = GetComponent<ParticleSystem>();
        // Captured once, so each Set multiplies the original size rather than compounding earlier
        // multipliers.
        StartSizeDefault = ParticleSystem.startSize;
    }

    public int Set(
        Transform target = null,
        Vector3 targetPosition = default(Vector3),
        int amount = 10,
        EventHandler onParticleHit = null,
        EventHandler onLastParticleHit = null,
        EventHandler onParticleSpawn = null,
        float sizeMult = 1f, float _particleMultiplier = 1f, bool isExp = false)
    {
        this.target = target;
        this.targetPosition = targetPosition;
        this.onParticleHit = onParticleHit;
        this.onLastParticleHit = onLastParticleHit;
        this.onParticleSpawn = onParticleSpawn;

        ParticleSystem.startSize = StartSizeDefault * sizeMult;
        // A single particle lives 0.8s when isExp is set and 2.5s otherwise; bursts of two or more
        // live 1s.
        if (amount < 2)
        {
            ParticleSystem.startLifetime = isExp ? 0.8f : 2.5f;
        }
        else
        {
            ParticleSystem.startLifetime = 1f;
        }
        // Nothing in Set sets gravityModifier to any other value, so it stays at 1 on later uses
        // of this object.
        if (targetPosition == default(Vector3))
        {
           ParticleSystem.gravityModifier = 1f; 
        }
        
        ParticleSystem.Clear();

        // Amounts up to 10 are emitted as given; for example 1000 gives param 0.5 and a count of
        // ceil(curve(0.5) * multiplier), at least 1, while 5000 is clamped to 2000 and gives param
        // 1.
        if (amount > 10)
        {
            if (amount > 2000)
                amount = 2000;
            var param = Mathf.InverseLerp(0, 2000, amount);

            amount = Mathf.Max(1, Mathf.CeilToInt(amountToParticleCount.Evaluate(param) * _particleMultiplier));// графиком регулируем 
        }

		StartCoroutine(EmissionRoutine(amount));
        if (target != null || targetPosition != default(Vector3))
        {
			StartCoroutine(AttractionRoutine());
        }

        // The real particle count is returned, which can differ from the requested amount.
        return amount;
    }

    IEnumerator EmissionRoutine(int amount)
    {
        emissionRoutineDone = false;
        intentionAmount = 0;
        yield return new WaitForEndOfFrame();
        for (var i = 0; i < amount; i++)
        {
            ParticleSystem.Emit(1);
            if (onParticleSpawn != null)
            {
                onParticleSpawn();
            }

            intentionAmount++;
            // For example a curve value of 0.5 waits 0.025s; delays of 0.002s or less skip the
            // wait, so several particles come out in the same frame.
            var delay = Mathf.Lerp(0, 0.05f, emissionDelayCurve.Evaluate((float)i / amount));
            if (delay > 0.002f)
            {
                yield return new WaitForSeconds(delay);
            }
        }
        emissionRoutineDone = true;
    }

    IEnumerator AttractionRoutine()
    {
        // The loop keeps running before the first emission, while IsAlive may still be false.
        while (ParticleSystem.IsAlive() || !emissionRoutineDone)
        {
            // An inactive target ends attraction early; the remaining hits are reported after the
            // loop.
            if (target != null && !target.gameObject.activeInHierarchy)
            {
                break;
            }

            var particles = new ParticleSystem.Particle[ParticleSystem.particleCount + 1];
            var particlesAmount = ParticleSystem.GetParticles(particles);

            // Slots past particlesAmount keep default values with zero lifetime, so only particles
            // actually returned can keep the loop going.
            if (emissionRoutineDone)
            {
                var alive = false;
                for (var i = 0; i < particles.Length; i++)
                {
                    if (particles[i].lifetime > 0)
                    {
                        alive = true;
                        break;
                    }
                }

                if (!alive)
                {
                    break;
                }
            }

            for (var i = 0; i < particlesAmount; i++)
            {
                // A newborn particle gives 0.1 and one at the end of its life about 1.1; with half
                // its life left it gives 0.6, which picks the lerp factor for this frame.
                var progress = 1.1f - (particles[i].lifetime / particles[i].startLifetime);
                particles[i].position = Vector3.Lerp(
                    particles[i].position,
                    transform.InverseTransformPoint(position),
                    attractionPowerCurve.Evaluate(progress)
                );
            }

            if (onParticleHit != null)
            {
                // For example, 5 tracked and 3 alive gives 2 hits; the tracker drops to 3, and
                // emissions before the next frame add to it again.
                var hits = intentionAmount - particlesAmount;
                intentionAmount = particlesAmount;
                for (var h = 0; h < hits; h++)
                {
                    onParticleHit();
                }
            }

            // Moved positions take effect only once they are written back.
            ParticleSystem.SetParticles(particles, particlesAmount);

            yield return new WaitForEndOfFrame();
        }

        if (onParticleHit != null)
        {
            {
                // Reports the particles that vanished since the last frame as the tracked count
                // minus those still reported, less one.
                var hits = intentionAmount - ParticleSystem.GetParticles(new ParticleSystem.Particle[ParticleSystem.particleCount + 1]) - 1;
                for (var h = 0; h < hits; h++)
                {
                    onParticleHit();
                }
            }
        }

        // Runs once, whether the loop ended because the particles died or because the target was
        // deactivated.
        if (onLastParticleHit != null)
        {
            onLastParticleHit();
        }

        // Waits for the system and its children to finish before returning the object.
        while (ParticleSystem.IsAlive(true))
        {
            yield return null;
        }        

        Despawn();
    }
}
