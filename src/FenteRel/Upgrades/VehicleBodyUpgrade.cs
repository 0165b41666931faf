/*
 * Spawns a body prefab under a parent for each car and then applies the body's visual
 * sub-upgrades, looked up by key in visualUpgrades. DoUpgrade passes each body part's data and its
 * installed index to the matching sub-upgrade; DoDegrade removes the previously installed parts by
 * key with ForcePlace set, then destroys the stored body. Bodies are kept by car instance ID, so
 * one asset can serve several cars.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace FenteRel.Upgrades
{
	[CreateAssetMenu(menuName = "Upgrades/Vehicle Body Upgrade")]
	public class VehicleBodyUpgrade : VehiclePartUpgrade
	{
		[BoxGroup("Visual Upgrades")]
		public Dictionary<string, VehicleVisualUpgrade> visualUpgrades;

		/// <summary>
		/// The spawned body of each car this asset is applied to, by car instance ID.
		/// </summary>
		Dictionary<int, GameObject> m_InstantiatedObject = new Dictionary<int, GameObject>();
		/// <summary>
		/// Parent from the latest call that had a Parent key; later calls without one reuse it.
		/// </summary>
		Transform m_Parent;
		
		public override int ItemCount
		{
			get { return 0; }
		}

		public override object Items
		{
			// Each read returns a new empty object.
			get { return new object(); }
		}

		public override void Initialize()
		{

		}

		public override void DoUpgrade(int index, object upgradable, int instanceID)
		{
			Dictionary<string, object> data = (Dictionary<string, object>) upgradable;
			
			string prefix = string.Empty;

			if (data.ContainsKey("Prefix"))
			{
				prefix = (string) data["Prefix"];
			}

			if (data.ContainsKey("Parent"))
			{
				m_Parent = (Transform) data["Parent"];
			}

			// Path is the prefix, a slash and this asset's name.
			GameObject prefab = Resources.Load<GameObject>(prefix + "/" + name);
			
			// The body is spawned only when both prefab and parent exist; the body parts below are
			// applied either way.
			if (prefab && m_Parent)
			{
				m_InstantiatedObject[instanceID] = Instantiate(prefab, m_Parent);
			}

			// BodyPartsData and InstalledBodyPartsIndex are required, and each key in
			// BodyPartsData must also be in visualUpgrades and the index map, or the lookup
			// throws.
			Dictionary<string, object> bodyPartsData = (Dictionary<string, object>) (data["BodyPartsData"]);
			Dictionary<string, int> installedIndices =
				(Dictionary<string, int>) (data["InstalledBodyPartsIndex"]);

			foreach (var bodyPart in bodyPartsData)
			{
				visualUpgrades[bodyPart.Key].DoUpgrade(installedIndices[bodyPart.Key], bodyPart.Value, instanceID);
			}

			isPlaced = true;
		}
		
		public override void DoDegrade(int index, object upgradable, int instanceID)
		{
			Dictionary<string, object> data = (Dictionary<string, object>) upgradable;
			
			Dictionary<string, int> installedIndices =
				(Dictionary<string, int>) (data["PreviousInstalledBodyPartsIndex"]);

			// Keys with no matching sub-upgrade are skipped here, unlike in DoUpgrade.
			foreach (var item in installedIndices)
			{
				if (visualUpgrades.ContainsKey(item.Key))
				{
					visualUpgrades[item.Key].DoDegrade(item.Value, new Dictionary<string, object>
					{
						{"ForcePlace", true}
					}, instanceID);
				}
			}

			GameObject body;
			// Removing the entry lets a later degrade of the same car find nothing to destroy.
			if (m_InstantiatedObject.TryGetValue(instanceID, out body))
			{
				Destroy(body);
				m_InstantiatedObject.Remove(instanceID);
			}
		}
		
		public override T GetUpgradeDetails<T>()
		{
			Dictionary<string, object> itemData = new Dictionary<string, object>()
			{
				{"Name", partName},
				{"Currency", currency}
			};

			return (T) System.Convert.ChangeType(itemData, typeof(T));
		}
	}
}
