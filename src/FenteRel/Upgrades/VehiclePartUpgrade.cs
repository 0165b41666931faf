/*
 * Base for vehicle part upgrades: it holds the part's name text and currency for display and a
 * runtime isPlaced flag, with empty upgrade and degrade. GetUpgradeDetails passes null to
 * Convert.ChangeType, which yields null for reference types and throws for value types.
 */
using Sirenix.OdinInspector;
using FenteRel.CSD;
using UnityEngine;

namespace FenteRel.Upgrades
{
	[CreateAssetMenu(menuName = "Upgrades/Vehicle Part Upgrade")]
	public class VehiclePartUpgrade : Upgrade
	{
		/// <summary>
		/// NonSerialized keeps the placed state out of the saved asset; subclasses set it when a
		/// part settles.
		/// </summary>
		[System.NonSerialized]
		internal bool isPlaced;
		[HideLabel]
		public UpgradeText partName = new UpgradeText();
		[HideLabel]
		public UpgradeCurrency currency = new UpgradeCurrency();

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
			
		}

		public override void DoDegrade(int index, object upgradable, int instanceID)
		{
			
		}

		public override T GetUpgradeDetails<T>()
		{
			return (T) System.Convert.ChangeType(null, typeof(T));
		}
	}
}
