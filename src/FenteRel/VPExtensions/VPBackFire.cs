/*
 * Turns engine readings from the vehicle's VPVehicleSpecification into two effect events:
 * BackFired for discrete pops and ExhaustFiring for a continuous flame amount. OnEnableVehicle
 * finds the spec and subscribes to its refresh event, and FixedUpdateVehicle reads the spec every
 * physics step. High torque arms a pop, and closing the throttle releases it through a coroutine
 * that fires once or twice.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using VehiclePhysics;
using FenteRel.CSD.Utility;

namespace FenteRel.VPExtensions
{
	public class VPBackFire : VehicleBehaviour
	{
		public bool enableBrustBackFire;

		[Header("Exhaust Back Fire Serrings")]
		public float engineTorqueThreshold = 500f;
		public float engineRPMThreshold = 5000f;
		[Header("Exhaust Flame Settings")]
		public Vector2 engineTorqueRange = new Vector2(250, 500);
		[Header("Brust Fire Setting")]
		public float maxBrustFireTorque = 500f;

		internal UnityEvent BackFired = new UnityEvent();
		internal UnityEventFloat ExhaustFiring = new UnityEventFloat();

		private VPVehicleSpecification m_VpVehicleSpec;
		private bool m_WantBackFiring = false;

		private bool m_prevEngineLimiter;
		private bool m_engineLimiterActive;
		private float m_engineLimiterTime;
		private float m_engineLimiterBlastTime;

		public override void OnEnableVehicle()
		{
			m_VpVehicleSpec = vehicle.GetComponent<VPVehicleSpecification>();
			if (m_VpVehicleSpec)
				m_VpVehicleSpec.onRefreshCarSpecifications += VpVehicleSpec_onRefreshCarSpecifications;
		}

		public override void OnDisableVehicle()
		{
			base.OnDisableVehicle();
			if (m_VpVehicleSpec)
				m_VpVehicleSpec.onRefreshCarSpecifications -= VpVehicleSpec_onRefreshCarSpecifications;
		}

		public override void FixedUpdateVehicle()
		{
			// Two-step latch: torque at or above engineTorqueThreshold arms it, and a later step
			// with throttle exactly 0 and RPM at or below engineRPMThreshold fires it. The else-if
			// keeps both from happening in the same step. Example: a torque of 520 arms it, then
			// throttle 0 at 4800 RPM fires it.
			if (!m_WantBackFiring &&
				m_VpVehicleSpec.EngineTorque >= engineTorqueThreshold)
				m_WantBackFiring = true;
			else if (m_WantBackFiring &&
				m_VpVehicleSpec.Throttle == 0 &&
				m_VpVehicleSpec.RPM <= engineRPMThreshold)
			{
				// Stopping by name before starting restarts the sequence instead of running two at
				// once.
				StopCoroutine("ProcessBackFiring");
				StartCoroutine("ProcessBackFiring");
				m_WantBackFiring = false;
			}

			// InverseLerp clamps to 0..1, so with the default 250..500 range a torque of 375 gives
			// 0.5, and a raw engine load of 0.8 scales that to 0.4.
			ExhaustFiring.Invoke(Mathf.InverseLerp(
				engineTorqueRange.x,
				engineTorqueRange.y,
				m_VpVehicleSpec.EngineTorque) * m_VpVehicleSpec.EngineLoadRaw);
		}

		void ProcessBrustFire()
		{
			if (!m_prevEngineLimiter && m_VpVehicleSpec.EngineLimiter)
			{
				m_engineLimiterActive = true;
				m_engineLimiterTime = Time.time;
			}

			m_prevEngineLimiter = m_VpVehicleSpec.EngineLimiter;


			if (m_engineLimiterActive && (Time.time - m_engineLimiterTime) >= 0.15f)
			{
				m_engineLimiterActive = false;
			}

			if(m_engineLimiterActive &&
				(Time.time - m_engineLimiterBlastTime) > 0.15f)
			{
				m_engineLimiterBlastTime = Time.time;
				BackFired.Invoke();
			}
		}


		IEnumerator ProcessBackFiring()
		{
			// The int overload excludes its upper bound, so this gives 1 or 2 pops.
			int times = Random.Range(1, 3);

			for (int i = 0; i < times; i++)
			{
				BackFired.Invoke();
				yield return new WaitForSeconds(Random.Range(0, 0.25f));
			}
		}

		void VpVehicleSpec_onRefreshCarSpecifications()
		{
			enableBrustBackFire = m_VpVehicleSpec.MaxTorqueAtPeak > maxBrustFireTorque;
		}

	}
}
