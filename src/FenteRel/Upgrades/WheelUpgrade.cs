/*
 * Fits wheel prefabs from Resources onto a VPVehicleController's axles and sets each wheel's
 * radius, suspension and track width, either with one setting for every axle or with separate
 * front and rear settings for axles 0 and 1. DoUpgrade picks the car's wheel list, fills it
 * through SetAllAxelsWheels or SetAxelBasedWheel, both of which call SetAxelWheel per axle, and
 * records the car by instance ID. DoDegrade takes off the track-width offset, destroys the
 * recorded wheels and forgets the car. m_TargetCar and m_InstantiatedObject are shared fields
 * pointed at the current car's entries before each use.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using VehiclePhysics;

namespace FenteRel.Upgrades
{
	[CreateAssetMenu(menuName = "Upgrades/Vehicle Part Upgrade/Wheel Upgrade")]
	public class WheelUpgrade : VehiclePartUpgrade
	{
		/// <summary>
		/// Switches to front/rear mode; the rear fields and the Inspector title follow it.
		/// </summary>
		public bool hasAxelBaseSettings;
		
		[TitleAttribute("$InitialTitle")]
		public float wheelRadius = 0.0f;
		public float suspensionDistance = 0.25f;
		public float anchor = 0.5f;
		public Vector3 scale = Vector3.one;
		/// <summary>
		/// Moved outward on each side: the left wheel along -x, the right along +x.
		/// </summary>
		public float additiveTrackWidth = 0.0f;
		public bool differentWheel;
		[ShowIf("differentWheel", true)]
		public string differentWheelName;
		
		[ShowIf("hasAxelBaseSettings", true)]
		[Title("Rear Axel")]
		public float wheelRadiusRear = 0.0f;
		[ShowIf("hasAxelBaseSettings", true)]
		public float suspensionDistanceRear = 0.25f;
		[ShowIf("hasAxelBaseSettings", true)]
		public float anchorRear = 0.5f;
		[ShowIf("hasAxelBaseSettings", true)]
		public Vector3 scaleRear = Vector3.one;
		[ShowIf("hasAxelBaseSettings", true)]
		public float additiveTrackWidthRear = 0.0f;
		[ShowIf("hasAxelBaseSettings", true)]
		public bool differentWheelRear;
		[ShowIf("differentWheelRear", true)]
		public string differentWheelNameRear;

		private VPVehicleController m_TargetCar;

		/// <summary>
		/// The wheels placed on the car being set up. One asset serves several cars, so each car's
		/// own car and wheels are kept by its instance ID until that car is degraded.
		/// </summary>
		private List<GameObject> m_InstantiatedObject = new List<GameObject>();
		/// <summary>
		/// Car and wheel list per car instance ID; m_TargetCar and m_InstantiatedObject are pointed
		/// at these entries before use.
		/// </summary>
		private Dictionary<int, VPVehicleController> m_TargetCars = new Dictionary<int, VPVehicleController>();
		private Dictionary<int, List<GameObject>> m_InstantiatedObjects = new Dictionary<int, List<GameObject>>();
		/// <summary>
		/// Title shown above the first settings group in the Inspector.
		/// </summary>
		private string InitialTitle => hasAxelBaseSettings ? "Front Axel" : "All Axels";
		
		public override int ItemCount
		{
			get { return 0; }
		}

		public override object Items
		{
			get { return null; }
		}

		public override void Initialize()
		{
		}

		public override void DoUpgrade(int index, object upgradable, int instanceID)
		{
			// A re-upgrade reuses the car's list, so earlier wheels stay in it and are destroyed
			// by the next degrade too.
			if (!m_InstantiatedObjects.TryGetValue(instanceID, out m_InstantiatedObject))
				m_InstantiatedObjects[instanceID] = m_InstantiatedObject = new List<GameObject>();

			if (!hasAxelBaseSettings)
			{
				SetAllAxelsWheels((Dictionary<string, object>) upgradable);
			}
			else
			{
				SetAxelBasedWheel((Dictionary<string, object>) upgradable);
			}

			// m_TargetCar comes from the Car key, or is left over from an earlier call when that
			// key is missing.
			m_TargetCars[instanceID] = m_TargetCar;
			isPlaced = true;
		}

		public override void DoDegrade(int index, object upgradable, int instanceID)
		{
			// Points the shared field at this car, or at null when the car was never upgraded.
			m_TargetCars.TryGetValue(instanceID, out m_TargetCar);
			
			if (m_TargetCar)
			{
				// Only the track-width offset the upgrade added is taken off, so the wheels keep
				// their own offsets from the body.
				if (hasAxelBaseSettings)
				{
					// Axles 0 and 1 are the only ones the upgrade moved in this mode.
					m_TargetCar.axles[0].leftWheel.cachedTransform.localPosition -= Vector3.left * additiveTrackWidth;
					m_TargetCar.axles[0].rightWheel.cachedTransform.localPosition -= Vector3.right * additiveTrackWidth;
					m_TargetCar.axles[1].leftWheel.cachedTransform.localPosition -= Vector3.left * additiveTrackWidthRear;
					m_TargetCar.axles[1].rightWheel.cachedTransform.localPosition -= Vector3.right * additiveTrackWidthRear;
				}
				else
				{
					// The width is taken off once per axle, matching one add per axle in
					// SetAxelWheel, e.g. width 0.05 moves a left wheel at x -0.8 to -0.85 on
					// upgrade and back to -0.8 here.
					foreach (VPAxle axle in m_TargetCar.axles)
					{
						axle.leftWheel.cachedTransform.localPosition -= Vector3.left * additiveTrackWidth;
						axle.rightWheel.cachedTransform.localPosition -= Vector3.right * additiveTrackWidth;
					}
				}
			}
			
			// The out parameter also repoints the shared list field at this car's wheels.
			if (m_InstantiatedObjects.TryGetValue(instanceID, out m_InstantiatedObject))
			{
				foreach (GameObject item in m_InstantiatedObject)
				{
					Destroy(item);
				}
				m_InstantiatedObjects.Remove(instanceID);
			}
			m_TargetCars.Remove(instanceID);
		}

		/// <summary>
		/// Radius and suspension here are the front or all-axle values; T must be
		/// Dictionary&lt;string, object&gt;.
		/// </summary>
		public override T GetUpgradeDetails<T>()
		{
			Dictionary<string, object> itemData = new Dictionary<string, object>()
			{
				{"Name", partName},
				{"Currency", currency},
				{"WheelRadius", wheelRadius},
				{"SuspensionDistance", suspensionDistance}
			};

			return (T) System.Convert.ChangeType(itemData, typeof(T));
		}
		
		private void SetAllAxelsWheels(Dictionary<string, object> data)
		{
			Vector3 position = Vector3.zero;
			Quaternion rotation = Quaternion.identity;
			
			string prefix = string.Empty;

			if (data.ContainsKey("Prefix"))
			{
				prefix = (string) data["Prefix"];
			}

			if (data.ContainsKey("Car"))
			{
				m_TargetCar = (VPVehicleController) data["Car"];
			}

			// Prefab name is differentWheelName when differentWheel is set, otherwise this asset's
			// name, under the same prefix, slash rule.
			GameObject wheel = Resources.Load<GameObject>(prefix + "/" + (differentWheel ? differentWheelName : name));
			
			// The radius is the part's own unscaled tire radius: the renderer bounds of a prefab
			// that is not in the scene are empty.
			float radius = wheelRadius;

			// m_TargetCar must be set by now, from this call's data or an earlier one.
			foreach (VPAxle axle in m_TargetCar.axles)
			{
				SetAxelWheel(axle, wheel, position, rotation, radius, suspensionDistance, additiveTrackWidth, scale, anchor);
			}
		}

		private void SetAxelBasedWheel(Dictionary<string, object> data)
		{
			Vector3 position = Vector3.zero;
			Quaternion rotation = Quaternion.identity;
			
			string prefix = string.Empty;

			if (data.ContainsKey("Prefix"))
			{
				prefix = (string) data["Prefix"];
			}

			if (data.ContainsKey("Car"))
			{
				m_TargetCar = (VPVehicleController) data["Car"];
			}

			// Front
			GameObject wheel = Resources.Load<GameObject>(prefix + "/" + (differentWheel ? differentWheelName : name));
			
			float radius = wheelRadius;
			
			// Axles 0 and 1 are taken as front and rear, so the car needs at least two axles; any
			// further axles are left alone.
			SetAxelWheel(m_TargetCar.axles[0], wheel, position, rotation, radius, suspensionDistance, additiveTrackWidth, scale, anchor);
			
			// Rear
			wheel = Resources.Load<GameObject>(prefix + "/" + (differentWheelRear ? differentWheelNameRear : name));
			
			radius = wheelRadiusRear;
			
			SetAxelWheel(m_TargetCar.axles[1], wheel, position, rotation, radius, suspensionDistanceRear, additiveTrackWidthRear, scaleRear, anchorRear);
		}
		
		private void SetAxelWheel(VPAxle axle, GameObject wheel, Vector3 position, Quaternion rotation, float radius, float suspension,
			float trackWidth, Vector3 scale, float anchor)
		{
			// The wheel transform's rotation is reset to zero before the tire is parented under
			// it.
			axle.leftWheel.wheelTransform.localEulerAngles = Vector3.zero;
			GameObject instantiatedWheel = Instantiate(wheel, position, rotation, axle.leftWheel.wheelTransform);
			instantiatedWheel.transform.localPosition = Vector3.zero;
			// The left copy is turned 180 degrees about y; the right copy below keeps identity.
			instantiatedWheel.transform.localRotation =
				Quaternion.Euler(new Vector3(0, 180, 0));
			instantiatedWheel.transform.localScale = scale;
			m_InstantiatedObject.Add(instantiatedWheel);

			// Any existing caliper child is destroyed, and when the new tire has a DiscBrake
			// child, that child's first child is moved under the caliper transform while the disc
			// itself stays with the tire.
			Transform disc = instantiatedWheel.transform.Find("DiscBrake");
			if (axle.leftWheel.caliperTransform.childCount > 0)
			{
				Destroy(axle.leftWheel.caliperTransform.GetChild(0).gameObject);
			}

			// A plain reference check, which suffices because Find returns null when there is no
			// such child.
			if (disc is object)
			{
				disc.GetChild(0).transform.parent = axle.leftWheel.caliperTransform;
			}

			// Physics radius scales with x only, e.g. radius 0.35 and scale.x 1.2 give 0.42.
			axle.leftWheel.radius = radius * scale.x;
			axle.leftWheel.suspensionDistance = suspension;
			axle.leftWheel.suspensionAnchor = anchor;
			// Adds to the current position, so each call moves the wheel out by the width again.
			axle.leftWheel.cachedTransform.localPosition += Vector3.left * trackWidth;

			axle.rightWheel.wheelTransform.localEulerAngles = Vector3.zero;
			instantiatedWheel = Instantiate(wheel, position, rotation, axle.rightWheel.wheelTransform);
			instantiatedWheel.transform.localPosition = Vector3.zero;
			instantiatedWheel.transform.localRotation = Quaternion.identity;
			instantiatedWheel.transform.localScale = scale;
			m_InstantiatedObject.Add(instantiatedWheel);

			disc = instantiatedWheel.transform.Find("DiscBrake");
			if (axle.rightWheel.caliperTransform.childCount > 0)
			{
				Destroy(axle.rightWheel.caliperTransform.GetChild(0).gameObject);
			}

			if (disc is object)
			{
				disc.GetChild(0).transform.parent = axle.rightWheel.caliperTransform;
			}

			axle.rightWheel.radius = radius * scale.x;
			axle.rightWheel.suspensionDistance = suspension;
			axle.rightWheel.suspensionAnchor = anchor;
			axle.rightWheel.cachedTransform.localPosition += Vector3.right * trackWidth;
		}

		#region Editor Methods
		/// <summary>
		/// Inspector button with an empty body.
		/// </summary>
		[Button("Set Tire Radius", ButtonSizes.Large)]
		internal void SetTireRediusEditor()
		{
			
		}
		#endregion
	}
}
