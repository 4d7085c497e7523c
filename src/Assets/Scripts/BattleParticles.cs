/*
 * Animates one battle emitter: a flickering light, a fading arrow toward Target, and a jump of the
 * particle system's position each time it loops. Awake sets the starting state, runs UpdateX every
 * 1/30 s through InvokeRepeating, and schedules the first SetLight after 1.25 s. UpdateX moves the
 * emitter, animates the arrow and then calls UpdateLight. Each time the light fades out,
 * UpdateLight schedules the next SetLight, so the flashes keep coming. SetLightActive and
 * SetPSActive are the switches Battle uses when tearing the emitter down; SetLightActive also sets
 * the source province's layer.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleParticles : MonoBehaviour
{
    public Province Target;
    public Light EffectLight;
    public GameObject Arrow;
    public ParticleSystem Smoke;

    private SpriteRenderer ArrowSpriteRenderer;

    private ParticleSystem PSystem;

    private bool LightActive;
    /// <summary>
    /// LightFactor and ArrowColorFactor hold +1 or -1, the direction in which the light intensity
    /// and the arrow alpha are currently moving.
    /// </summary>
    private float LightFactor;
    private float ArrowColorFactor;
    private float ArrowColorT;
    private float MaxIntensity;
    private bool CoRunning;
    /// <summary>
    /// Holds the particle time from the previous tick, used to spot when the system wraps around.
    /// </summary>
    private float oldRunningTime;

    /// <summary>
    /// 2/60 = 1/30 s. This serves both as the repeat interval and as the fixed time step in the
    /// fades.
    /// </summary>
    private const float UpdateInterval = 2.0f / 60.0f;

	void Awake ()
    {
        EffectLight.intensity = 0.0f;
        LightFactor = 1.0f;
        ArrowColorFactor = 1.0f;
        ArrowColorT = 1.0f;

        EffectLight.transform.localPosition = new Vector3(0.0f, 0.0f, -0.3f);
        EffectLight.range = 2.0f;

        ArrowSpriteRenderer = Arrow.GetComponent<SpriteRenderer>();

        PSystem = GetComponent<ParticleSystem>();

        Invoke("SetLight", 1.25f);

        InvokeRepeating("UpdateX", 0.0f, UpdateInterval);
    }

    private void UpdateX()
    {

        // The particle time drops when the system loops. Each loop then moves the emitter to a
        // random point within 0.22 units of its province.
        if (PSystem.time < oldRunningTime)
        {
            Vector3 dir = Quaternion.Euler(0.0f, 0.0f, UnityEngine.Random.Range(0.0f, 360.0f)) * Vector3.up;
            dir *= UnityEngine.Random.Range(0.0f, 0.22f);

            transform.position = transform.parent.position + dir;
        }

        oldRunningTime = PSystem.time;

        if (Target != null)
        {
            if (!Arrow.activeSelf)
            {
                Arrow.SetActive(true);
            }

            // Alpha changes by 1/30 per tick, so a full fade in or out takes 30 ticks, about one
            // second. The direction flips at 0 and at 1.
            ArrowColorT += ArrowColorFactor * 1.0f * UpdateInterval;

            ArrowColorT = Mathf.Clamp(ArrowColorT, 0.0f, 1.0f);

            Color col = new Color(1.0f, 0.0f, 0.0f, ArrowColorT);
            ArrowSpriteRenderer.color = col;

            if (ArrowColorT == 1.0f) ArrowColorFactor = -1.0f;
            if (ArrowColorT == 0.0f) ArrowColorFactor = +1.0f;

            Vector3 addition = Target.transform.position - transform.parent.position;

            // The arrow sits halfway between the two provinces, with its up axis pointing at the
            // target.
            Arrow.transform.position = transform.parent.position + (addition * 0.5f);

            Arrow.transform.up = addition;
        }
        else
        {
            if (Arrow.activeSelf)
            {
                Arrow.SetActive(false);
            }
        }

        UpdateLight();
    }

    private void UpdateLight()
    {
        if (EffectLight.gameObject.activeSelf && LightActive)
        {
            // Intensity rises by 25 × 1.5 / 30 = 1.25 per tick, so a maximum of 2 to 6 is reached
            // in 2 to 5 ticks before the light fades back.
            EffectLight.intensity += LightFactor * 25.0f * 1.5f * UpdateInterval;

            EffectLight.intensity = Mathf.Clamp(EffectLight.intensity, 0.0f, MaxIntensity);

            if (EffectLight.intensity == MaxIntensity) LightFactor = -1.0f;
            // When the light reaches zero it stops, and the next flash is scheduled 0.75 to 1.5 s
            // later.
            if (EffectLight.intensity == 0.0f)
            {
                LightFactor = +1.0f;
                LightActive = false;

                Invoke("SetLight", UnityEngine.Random.Range(0.50f, 1.0f) * 1.5f);
            }
        }
    }

    void OnEnable()
    {
        if (Target != null)
        {
            Arrow.SetActive(true);
        }
        else
        {
            Arrow.SetActive(false);
        }
    }

    private void SetLight()
    {
        // Each flash gets a new peak brightness and a small random offset on the province.
        MaxIntensity = UnityEngine.Random.Range(2.0f, 6.0f);

        EffectLight.transform.localPosition = new Vector3(
            UnityEngine.Random.Range(-0.2f, 0.2f),
            UnityEngine.Random.Range(-0.15f, 0.15f),
            -0.3f
        );

        LightActive = true;
    }

    /// <summary>
    /// Turning the light on puts the source province on layer 14. Turning it off returns the
    /// province to Default only if no BattleParticles under it still has an active light. The check
    /// comes after this light is switched off, so this emitter does not count.
    /// </summary>
    public void SetLightActive(bool active)
    {
        if (active && !EffectLight.gameObject.activeSelf)
        {
            EffectLight.gameObject.SetActive(true);
        }
        if (!active && EffectLight.gameObject.activeSelf)
        {
            EffectLight.gameObject.SetActive(false);
        }

        if (gameObject.transform.parent != null)
        {
            Province pro = GetSource();
            if (pro != null)
            {
                if (active)
                {
                    pro.gameObject.layer = 14;
                }
                else
                {
                    BattleParticles[] bps = pro.GetComponentsInChildren<BattleParticles>();
                    foreach (BattleParticles bp in bps)
                    {
                        if (bp.EffectLight.gameObject.activeSelf) return;
                    }

                    pro.gameObject.layer = LayerMask.NameToLayer("Default");
                }
            }
        }
    }

    /// <summary>
    /// Switching off stops and clears each particle system before disabling its emission. The
    /// renderer on this object follows the same flag.
    /// </summary>
    public void SetPSActive(bool active)
    {
        List<ParticleSystem> particleSystems = new List<ParticleSystem>(GetComponentsInChildren<ParticleSystem>());
        particleSystems.Add(PSystem);

        foreach (ParticleSystem ps in particleSystems)
        {
            if (!active)
            {
                ps.Stop();
                ps.Clear();
            }
            ParticleSystem.EmissionModule emission = ps.emission;
            emission.enabled = active;

            GetComponent<ParticleSystemRenderer>().enabled = active;
        }
    }

    /// <summary>
    /// Assumes the emitter is parented to a Province, as Battle.CreateParticleEmitters does.
    /// </summary>
    public Province GetSource()
    {
        return transform.parent.GetComponent<Province>();
    }
}
