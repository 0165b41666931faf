/*
 * Shows the effects raised by the vehicle's VPBackFire. In Awake, particle systems are loaded by
 * Resources path and spawned as children, and OnEnableVehicle hooks their handlers to the
 * BackFired and ExhaustFiring events. BackFired plays every backfire system at a fixed start size
 * and plays the backfire sound once at this position. ExhaustFlamming scales the flame systems by
 * the incoming amount. Each handler is hooked only when its path list is non-empty, which is the
 * same test InitParticles uses to create the arrays that handler loops over.
 */
using UnityEngine;
using VehiclePhysics;
using FenteRel.CSD.Utility;

namespace FenteRel.VPExtensions
{
    public class VPBackFireFX : VehicleBehaviour
    {
        [Header("Visual FX")]
		public string[] backFireParticlesPath;
		public string[] exhaustFlameParticlesPath;

		[Header("Sound FX")][Space(10)]
		public VPFmodSoundEvent backFireSound;		

		private VPBackFire m_VpBackFire;
		private ParticleSystem[] m_backFireParticles;
		private ParticleSystem[] m_exhaustFlameParticles;
		private ParticleSystem.EmissionModule[] m_exhaustFlamesEmmision;
		private ParticleSystem.MainModule[] m_exhaustFlamesMainModule;
		private ParticleSystem.MainModule m_backFireMainModule;

		[Header("Exhaust Config")]
		[Space(10)]
		public float backfireParticleSizeMuliplier = 0.2f;
		public float exhaustParticleSizeMuliplier = 0.3f;

		private void Awake()
		{
			InitParticles();
		}

		private void OnDrawGizmosSelected()
		{
			Gizmos.color = new Color(251f / 255f, 140f / 255f, 0f);
			Gizmos.DrawSphere(transform.position, .01f);
		}

		public override void OnEnableVehicle()
		{
			// The VPBackFire is looked up on the vehicle once and kept across disable and enable.
			if (!m_VpBackFire)
			{
				m_VpBackFire = vehicle.GetComponent<VPBackFire>();
			}

			if(m_VpBackFire)
			{
				if (backFireParticlesPath.Length > 0)
				{
					m_VpBackFire.BackFired.AddListener(BackFired);
				}
				if (exhaustFlameParticlesPath.Length > 0)
				{
					m_VpBackFire.ExhaustFiring.AddListener(ExhaustFlamming);
				}
			}
		}

		public override void OnDisableVehicle()
		{
			if (m_VpBackFire)
			{
				// Removal uses the same tests as OnEnableVehicle, so the listeners taken off are
				// the ones that were added.
				if (backFireParticlesPath.Length > 0)
				{
					m_VpBackFire.BackFired.RemoveListener(BackFired);
				}
				if (exhaustFlameParticlesPath.Length > 0)
				{
					m_VpBackFire.ExhaustFiring.RemoveListener(ExhaustFlamming);
				}
			}
		}

		private void InitParticles()
		{
			#region INIT PARTICLES
			if (backFireParticlesPath.Length > 0)
			{
				m_backFireParticles = new ParticleSystem[backFireParticlesPath.Length];

				for (int i = 0; i < backFireParticlesPath.Length; i++)
				{
					// Each prefab is cloned under this transform, so the effect follows this
					// object's position.
					m_backFireParticles[i] = Instantiate(Resources.Load<ParticleSystem>(backFireParticlesPath[i]), transform).GetComponent<ParticleSystem>();
				}
			}

			if (exhaustFlameParticlesPath.Length > 0)
			{
				m_exhaustFlameParticles = new ParticleSystem[exhaustFlameParticlesPath.Length];
				m_exhaustFlamesEmmision = new ParticleSystem.EmissionModule[exhaustFlameParticlesPath.Length];
				m_exhaustFlamesMainModule = new ParticleSystem.MainModule[exhaustFlameParticlesPath.Length];


				for (int i = 0; i < exhaustFlameParticlesPath.Length; i++)
				{
					m_exhaustFlameParticles[i] = Instantiate(Resources.Load<ParticleSystem>(exhaustFlameParticlesPath[i]), transform).GetComponent<ParticleSystem>();

					// Particle modules are structs that write through to their system, so these
					// cached copies can be set later in ExhaustFlamming.
					m_exhaustFlamesEmmision[i] = m_exhaustFlameParticles[i].emission;
					m_exhaustFlamesMainModule[i] = m_exhaustFlameParticles[i].main;
				}
			}

			#endregion
		}

		void BackFired()
		{
			for (int i = 0; i < m_backFireParticles.Length; i++)
			{
				m_backFireMainModule = m_backFireParticles[i].main;
				m_backFireMainModule.startSizeMultiplier = backfireParticleSizeMuliplier;
				m_backFireParticles[i].Play();
			}

			backFireSound.PlayOneShot(transform.position);
		}

		void ExhaustFlamming(float thrust)
		{
			for (int i = 0; i < m_exhaustFlameParticles.Length; i++)
			{
				// Example for thrust 0.5: start size 0.15 with the default multiplier, simulation
				// speed 2 and emission rate 22.5. Lerp clamps thrust, so speed stays in 1..3 and
				// rate in 15..30.
				m_exhaustFlamesMainModule[i].startSizeMultiplier = thrust * exhaustParticleSizeMuliplier;
				m_exhaustFlamesMainModule[i].simulationSpeed = Mathf.Lerp(1, 3, thrust);
				m_exhaustFlamesEmmision[i].rateOverTimeMultiplier = Mathf.Lerp(15, 30, thrust);
			}
		}
	}
}
