using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using VehiclePhysics;

namespace FenteRel.Upgrades
{
	/// <summary>
	/// Replaces the wheel meshes and sets radius, suspension and track width either on every axle
	/// or on axle 0 (front) and axle 1 (rear) separately.
	/// </summary>
	[CreateAssetMenu(menuName = "Upgrades/Vehicle Part Upgrade/Wheel Upgrade")]
	public class WheelUpgrade : VehiclePartUpgrade
	{
		public bool hasAxelBaseSettings;
		
		[TitleAttribute("$InitialTitle")]
		public float wheelRadius = 0.0f;
		public float suspensionDistance = 0.25f;
		public float anchor = 0.5f;
		public Vector3 scale = Vector3.one;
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
		/// Collects wheels for every car this asset is applied to and is never cleared, so a
		/// degrade also destroys wheels on other cars and keeps the destroyed references.
		/// </summary>
		private List<GameObject> m_InstantiatedObject = new List<GameObject>();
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
			if (!hasAxelBaseSettings)
			{
				SetAllAxelsWheels((Dictionary<string, object>) upgradable);
			}
			else
			{
				SetAxelBasedWheel((Dictionary<string, object>) upgradable);
			}

			isPlaced = true;
		}

		public override void DoDegrade(int index, object upgradable, int instanceID)
		{
			Vector3 position = Vector3.zero;
			
			if (m_TargetCar)
			{
				if (hasAxelBaseSettings)
				{
					// Resets only axles 0 and 1; any further axles keep their track-width offset.
					m_TargetCar.axles[0].leftWheel.cachedTransform.localPosition = position;
					m_TargetCar.axles[0].rightWheel.cachedTransform.localPosition = position;
					m_TargetCar.axles[1].leftWheel.cachedTransform.localPosition = position;
					m_TargetCar.axles[1].rightWheel.cachedTransform.localPosition = position;
				}
				else
				{
					foreach (VPAxle axle in m_TargetCar.axles)
					{
						axle.leftWheel.cachedTransform.localPosition = position;
						axle.rightWheel.cachedTransform.localPosition = position;
					}
				}
			}
			
			foreach (GameObject item in m_InstantiatedObject)
			{
				Destroy(item);
			}
		}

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
				// The "Car" value must be the VPVehicleController itself, not its GameObject.
				m_TargetCar = (VPVehicleController) data["Car"];
			}

			GameObject wheel = Resources.Load<GameObject>(prefix + "/" + (differentWheel ? differentWheelName : name));
			
			// The radius is half the Tire mesh's world-space bounds height, taken from the
			// unscaled prefab. The prefab must have a child named "Tire".
			float radius = ((MeshRenderer)wheel.transform.Find("Tire").GetComponent<MeshRenderer>()).bounds.extents.y;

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
			
			float radius = ((MeshRenderer)wheel.transform.Find("Tire").GetComponent<MeshRenderer>()).bounds.extents.y;
			
			// Per-axle mode needs at least two axles.
			SetAxelWheel(m_TargetCar.axles[0], wheel, position, rotation, radius, suspensionDistance, additiveTrackWidth, scale, anchor);
			
			// Rear
			wheel = Resources.Load<GameObject>(prefix + "/" + (differentWheelRear ? differentWheelNameRear : name));
			
			radius = ((MeshRenderer)wheel.transform.Find("Tire").GetComponent<MeshRenderer>()).bounds.extents.y;
			
			SetAxelWheel(m_TargetCar.axles[1], wheel, position, rotation, radius, suspensionDistanceRear, additiveTrackWidthRear, scaleRear, anchorRear);
		}
		
		private void SetAxelWheel(VPAxle axle, GameObject wheel, Vector3 position, Quaternion rotation, float radius, float suspension,
			float trackWidth, Vector3 scale, float anchor)
		{
			// The wheel transform's rotation is cleared so that the new mesh spawns in its local
			// frame before it is parented.
			axle.leftWheel.wheelTransform.localEulerAngles = Vector3.zero;
			GameObject instantiatedWheel = Instantiate(wheel, position, rotation, axle.leftWheel.wheelTransform);
			instantiatedWheel.transform.localPosition = Vector3.zero;
			// The left wheel turns 180 degrees about y so that the mesh faces outward on that
			// side.
			instantiatedWheel.transform.localRotation =
				Quaternion.Euler(new Vector3(0, 180, 0));
			instantiatedWheel.transform.localScale = scale;
			m_InstantiatedObject.Add(instantiatedWheel);

			Transform disc = instantiatedWheel.transform.Find("DiscBrake");
			// Any existing caliper is destroyed before the one moved in from the new wheel's
			// DiscBrake, so a side keeps only one caliper.
			if (axle.leftWheel.caliperTransform.childCount > 0)
			{
				Destroy(axle.leftWheel.caliperTransform.GetChild(0).gameObject);
			}

			if (disc is object)
			{
				disc.GetChild(0).transform.parent = axle.leftWheel.caliperTransform;
			}

			// A radius of 0.3 with scale.x 1.2 gives 0.36. Only the x scale is used.
			axle.leftWheel.radius = radius * scale.x;
			axle.leftWheel.suspensionDistance = suspension;
			axle.leftWheel.suspensionAnchor = anchor;
			// The offset is added, not assigned, so upgrading without a degrade in between stacks
			// the track width.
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
		[Button("Set Tire Radius", ButtonSizes.Large)]
		internal void SetTireRediusEditor()
		{
			
		}
		#endregion
	}
}
