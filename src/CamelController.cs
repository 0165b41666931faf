/*
 * Drives one camel on the NavMesh. Each frame outside bullet death mode, it keeps the agent
 * heading to its target, fits the model to the ground while visible, eases the speed, feeds the
 * animator and picks a new target on arrival. A coroutine cycles the target speed, and vehicle
 * triggers either make the camel flee while barking or kill it through the ragdoll and the
 * manager's die event. A bullet death instead switches to a free rigidbody and respawns the camel
 * at a random point after ten seconds. Group camels leave their target choice to the parent
 * CamelGroupController.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Opsive.ThirdPersonController;
using FenteRel.CSD;
using UnityEngine;
using UnityEngine.AI;

public class CamelController : MonoBehaviour
{
    private AnimalManager m_AnimalManager;
    /// <summary>
    /// Looked up on first use and cached, so calls made before the manager exists still find it
    /// later.
    /// </summary>
    private AnimalManager AnimalManager { get { if (m_AnimalManager == null) m_AnimalManager = FenteRel.CSD.Manager.GetManager<AnimalManager>(); return m_AnimalManager; } }

    /// <summary>
    /// Set by DieAnimal; while true, both car detection handlers return at once.
    /// </summary>
    public bool isDie;
    public FenteRel.CamelRagdollController camelRagdollController;

    public bool isGroupCamel;

    public bool isVisibleInCamera;
    public FMODUnity.StudioEventEmitter barkingSound;
    public FMODUnity.StudioEventEmitter dieSound;

    public float agentMinSpeed;
    public float agentMaxSpeed;

    public LayerMask layerToConsider;
    public Animator camelAnimator;
    public Transform camel;
    /// <summary>
    /// Local offset given to the model during a bullet death; ResetAnimal restores a fixed offset.
    /// </summary>
    public Vector3 dieVectorPosition = new Vector3(0.3f, 0.56f, 0f);

    public Transform agentTarget;
    public NavMeshAgent m_CachedAgent;
    public NavMeshAgent thisAgent
    {
        get
        {
            if (m_CachedAgent == null)
                m_CachedAgent = GetComponent<NavMeshAgent>();
            return m_CachedAgent;
        }
    }

    public float targetSpeed = 2.0f;
    public FenteRel.ScriptableFramework.Sound.FmodSoundEvent camelHit;
    public FenteRel.ScriptableFramework.Sound.FmodSoundEvent carBodyHit;

    Transform m_TargetVehicle;
    /// <summary>
    /// Set only by a bullet death. While true, Update skips all movement until ResetAnimal clears
    /// it.
    /// </summary>
    bool isInDeathMode;
    Rigidbody m_Rigidbody;
    /// <summary>
    /// Toggled together by ToggleCollider, and switched off on a ragdoll death so no further
    /// triggers fire.
    /// </summary>
    public CapsuleCollider[] m_CapsuleColliders;
    private void Awake()
    {
        camelRagdollController = GetComponent<FenteRel.CamelRagdollController>();
        m_Rigidbody = GetComponent<Rigidbody>();
    }

    private void Start()
    {
        AssignAgentRandomPoint();
        StartCoroutine(SetAgentSpeedRandom());
    }

    private void Update()
    {
        if (!isInDeathMode)
        {
            SetNaveMeshAgentTarget();
            if (isVisibleInCamera)
            {
                SetWolfAlignmentAccordingToSlope();
            }
            SetAgentSpeed();
            SetWolfAnimator();
            CheckReachedAtTargetPoint();
        }
    }

    public void OnCarDetectScream(Collider other)
    {
        if (isDie)
            return;
        if (other.gameObject.layer == LayerMask.NameToLayer("Vehicles"))
        {
            m_TargetVehicle = other.transform;
            // Started and stopped by name, because StopCoroutine with a string only stops
            // coroutines started with a string; a repeat trigger restarts the chase instead of
            // stacking a second one.
            StopCoroutine("ScreamingMode");
            StartCoroutine("ScreamingMode");
        }
    }

    public void OnCarDetectDeath(Collider other)
    {
        if (isDie)
            return;
        if (other.gameObject.layer == LayerMask.NameToLayer("Vehicles")
        || (other.gameObject.layer == LayerMask.NameToLayer("Animal") && other.gameObject.name.Equals("SpikeBall")))
        {
            var playerRb = other.GetComponentInParent<Rigidbody>();
            // The impulse is opposite to the hitter's velocity and scaled by 0.75 of its mass, so
            // its speed drops by three quarters. For example, mass 1000 at 10 m/s gets an impulse
            // of -7500 and keeps 2.5 m/s.
            playerRb.AddForce(playerRb.velocity * -(playerRb.mass * 0.75f), ForceMode.Impulse);

            // AddForce takes effect at the next physics step, so the velocity read here is still
            // the one from before the impulse.
            DieAnimal(other.GetComponentInParent<Rigidbody>().velocity, (other.transform.position - this.transform.position).normalized);
            AnimalManager.RaiseOnCamelDie(camel.position);
            StartCoroutine(PlayHitSound(this.transform));
        }
    }

    public void DieAnimal(Vector3 force, Vector3 direction)
    {
        isDie = true;
        StopCoroutine("PlayAnimalBarking");
        StopCoroutine("ScreamingMode");
        if (dieSound)
            dieSound.Play();

        // Colliders go off before the ragdoll takes over, so the dead camel no longer triggers
        // detection.
        ToggleCollider(false);
        camelRagdollController.CamelDie(force, direction);
    }

    public void ToggleCollider(bool enable)
    {
        foreach (CapsuleCollider col in m_CapsuleColliders)
        {
            col.enabled = enable;
        }
    }

    /// <summary>
    /// Unlike DieAnimal, leaves isDie unset and uses the animator and a free rigidbody instead of
    /// the ragdoll; the agent is disabled so it stops steering the body.
    /// </summary>
    public void DieAnimalBullet(Vector3 force, Vector3 contactPoint)
    {
        StopCoroutine("PlayAnimalBarking");
        StopCoroutine("ScreamingMode");
        camelAnimator.SetBool("IsDead", true);
        m_Rigidbody.isKinematic = false;
        thisAgent.enabled = false;
        isInDeathMode = true;

        // The force is doubled and applied at the hit point, so the body also spins.
        m_Rigidbody.AddForceAtPosition(force * 2, contactPoint);

        camel.localPosition = dieVectorPosition;

        // Called by name after ten seconds; ResetAnimal undoes each step above.
        Invoke("ResetAnimal", 10f);
    }

    void OnCollisionEnter(Collision other)
    {
        if (!isInDeathMode && other.gameObject.layer == LayerMask.NameToLayer("Vehicles"))
        {
        }
    }

    private void ResetAnimal()
    {
        camelAnimator.SetBool("IsDead", false);
        isInDeathMode = false;
        camel.localPosition = new Vector3(0, -0.025f, 0);
        transform.rotation = Quaternion.identity;
        m_Rigidbody.isKinematic = true;
        thisAgent.enabled = true;
        // Respawns at a random point in the manager's list, so that list must not be empty.
        transform.position = AnimalManager.agentTargetPoints[Random.Range(0, AnimalManager.agentTargetPoints.Count)].position;
        EventHandler.ExecuteEvent(gameObject, "OnRespawn");
    }

    #region AgentMovements
    private void AssignAgentRandomPoint()
    {
        if (!isGroupCamel)
            agentTarget = AnimalManager.agentTargetPoints[Random.Range(0, AnimalManager.agentTargetPoints.Count)];
    }

    /// <summary>
    /// Arrival needs both the agent's path distance under 1 and a straight-line distance under 30;
    /// a group camel asks its group, which gives every member the same new point.
    /// </summary>
    private void CheckReachedAtTargetPoint()
    {
        if (thisAgent.isOnNavMesh && thisAgent.remainingDistance < 1
            && Vector3.Distance(transform.position, agentTarget.position) < 30)
        {
            if (!isGroupCamel)
                AssignAgentRandomPoint();
            else
                GetComponentInParent<FenteRel.CamelGroupController>().AssignAgentRandomPoint();
        }
    }

    private void SetNaveMeshAgentTarget()
    {
        if (agentTarget != null && thisAgent.isOnNavMesh)
        {
            thisAgent.SetDestination(agentTarget.position);
        }
        else if (thisAgent.enabled && !thisAgent.isOnNavMesh)
        {
            thisAgent.enabled = false;
            StartCoroutine("WaitAndActiveAgent");
        }
    }

    IEnumerator WaitAndActiveAgent()
    {
        // Yielding 0 waits exactly one frame.
        yield return 0;
        thisAgent.enabled = true;
    }

    private void SetWolfAlignmentAccordingToSlope()
    {
        RaycastHit hit;
        // Casts 20 units downward from one unit above the root against layerToConsider. It snaps
        // the model to the hit point and turns it towards the ground normal at a rate of 5 per
        // second.
        if (Physics.Raycast(transform.position + transform.up * 1f, -transform.up, out hit, 20, layerToConsider))
        {
            camel.position = hit.point;
            camel.rotation = Quaternion.Lerp(camel.rotation, Quaternion.FromToRotation(camel.up, hit.normal) * camel.rotation, 5 * Time.deltaTime);
        }
    }

    private void SetWolfAnimator()
    {
        // AnimalWalk aims at 0 when stopped or barely moving (0.2 or less), 0.5 at the minimum
        // speed and 1 otherwise, and then eases there at a rate of 2 per second.
        float magnitude = 0;
        if (targetSpeed != 0)
        {
            if (thisAgent.velocity.magnitude > 0.2f)
                magnitude = targetSpeed == agentMinSpeed ? 0.5f : 1;
        }

        magnitude = Mathf.Lerp(camelAnimator.GetFloat("AnimalWalk"), magnitude, Time.deltaTime * 2f);
        camelAnimator.SetFloat("AnimalWalk", magnitude);
    }

    private void SetAgentSpeed()
    {
        // Eases towards targetSpeed at a rate of 6 per second, so the speed changes made by other
        // coroutines blend in.
        thisAgent.speed = Mathf.Lerp(thisAgent.speed, targetSpeed, Time.deltaTime * 6f);
    }

    /// <summary>
    /// Every 9 to 10 seconds, steps min to 0, 0 to max and max to min. Any other value, such as one
    /// left by a chase, counts as "not min or max" and jumps to max.
    /// </summary>
    IEnumerator SetAgentSpeedRandom()
    {
        targetSpeed = agentMinSpeed;
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(9f, 10f));

            int randomValue = Random.Range(0, 3);
            if (targetSpeed == agentMaxSpeed)
                targetSpeed = agentMinSpeed;
            else if (targetSpeed == agentMinSpeed)
                targetSpeed = 0;
            else
                targetSpeed = agentMaxSpeed;
        }
    }
    #endregion
    IEnumerator ScreamingMode()
    {
        StartCoroutine("PlayAnimalBarking");
        // Holds maximum speed while the vehicle stays within 40 units, then stops barking and
        // drops back to the minimum.
        while (m_TargetVehicle != null && Vector3.Distance(m_TargetVehicle.position, transform.position) < 40f)
        {
            targetSpeed = agentMaxSpeed;
            yield return 0;
        }
        StopCoroutine("PlayAnimalBarking");

        targetSpeed = agentMinSpeed;
    }

    IEnumerator PlayHitSound(Transform attachTransform)
    {
        carBodyHit.PlayEvent(attachTransform);
        // The body impact sound plays first and the camel sound follows 0.2 seconds later, both
        // attached to this camel.
        yield return new WaitForSeconds(0.2f);
        camelHit.PlayEvent(attachTransform);
    }

    IEnumerator PlayAnimalBarking()
    {
        // Barks every 1 to 5 seconds until stopped by name.
        while (true)
        {
            if (barkingSound)
                barkingSound.Play();
            yield return new WaitForSeconds(Random.Range(1f, 5f));
        }
    }
    public void OnBulletDamage()
    {
        // Restarting resets the five-second window on each new hit.
        StopCoroutine("BulletScreaming");
        StartCoroutine("BulletScreaming");
    }

    IEnumerator BulletScreaming()
    {
        float time = 5f;
        // t grows by deltaTime/5 each frame, so it reaches 1 after about five seconds; targetSpeed
        // then stays at max until the speed cycle changes it.
        for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / time)
        {
            targetSpeed = agentMaxSpeed;
            yield return 0;
        }
    }
}
