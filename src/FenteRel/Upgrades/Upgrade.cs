using System.Collections.Generic;
using Sirenix.OdinInspector;

namespace FenteRel.Upgrades
{
    /// <summary>
    /// The base of every upgrade asset. DoUpgrade applies a level (or part) index to what it is
    /// handed, for the car with the given instance ID; isUpgradedTo turns true once that work is
    /// done, which for power changes is only after the car's specifications are recomputed.
    /// </summary>
    public abstract class Upgrade : SerializedScriptableObject
    {
        [System.NonSerialized]
        internal bool isUpgradedTo;

        /// <summary>
        /// Per car instance ID: false while that car cannot take this part. A car with no entry
        /// takes it.
        /// </summary>
        [System.NonSerialized]
        protected internal Dictionary<int, bool> m_Supported = new Dictionary<int, bool>();

        public abstract int ItemCount { get; }

        public abstract object Items { get; }

        public virtual void Initialize()
        {
        }

        public abstract void DoUpgrade(int index, object upgradable, int instanceID);

        public abstract void DoDegrade(int index, object upgradable, int instanceID);

        public virtual T GetUpgradeDetails<T>()
        {
            return default(T);
        }

        /// <summary>
        /// Brings a car from its stock state to level index. Upgrades whose levels add up
        /// override this; for the others the level's own values are the whole state.
        /// </summary>
        public virtual void DoUpgradeTo(int index, object upgradable, int instanceID)
        {
            DoUpgrade(index, upgradable, instanceID);
        }

        /// <summary>
        /// A copy with its own settings and state, under the same name, so one car's work does not
        /// write into the shared asset.
        /// </summary>
        public Upgrade DeepCopy()
        {
            Upgrade copy = Instantiate(this);
            copy.name = name;
            return copy;
        }
    }
}
