/*
 * Keeps a reference count per FMOD bank name, so a bank is loaded through RuntimeManager only on
 * its first request and unloaded only when its last holder releases it. Banks can be given as a
 * name, resolved from Resources, or as a TextAsset keyed by its name. Other sound code reaches the
 * loader through the static Instance set in Awake. Awake also loads the master bank and its
 * strings bank, so both start with a count of one.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using FMODUnity;

namespace FenteRel.ScriptableFramework.Sound
{
    public class FmodBankLoader : SerializedMonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so callers need this component's Awake to have run before they use
        /// it.
        /// </summary>
        public static FmodBankLoader Instance;

        public const string masterBank       = "Master Bank";
        public const string masterBankString = "Master Bank.strings";

        /// <summary>
        /// Maps bank name to the number of outstanding loads; a name is present only while its
        /// count is at least one.
        /// </summary>
        [SerializeField]
        private Dictionary<string, int> m_LoadedBank = new Dictionary<string, int>();

        public void LoadBank(string asset, bool loadSample = false)
        {
            if (!m_LoadedBank.ContainsKey(asset))
            {
                // The first request loads the bank from Resources and starts its count at one;
                // later requests only add to the count.
                FMODUnity.RuntimeManager.LoadBank(Load(asset), loadSample);
                m_LoadedBank.Add(asset, 1);
            }
            else
            {
                m_LoadedBank[asset]++;
            }
        }

        public void LoadBank(TextAsset asset, bool loadSample = false)
        {
            // Keyed by asset.name, so string and TextAsset calls for the same name share one
            // count.
            if (!m_LoadedBank.ContainsKey(asset.name))
            {
                FMODUnity.RuntimeManager.LoadBank(asset, loadSample);
                m_LoadedBank.Add(asset.name, 1);
            }
            else
            {
                m_LoadedBank[asset.name]++;
            }
        }

        public void UnloadBank(string asset)
        {
            if (m_LoadedBank.ContainsKey(asset))
            {
                // Only the last release unloads the bank and drops the key. For example, two loads
                // followed by two unloads go from 2 to 1, then unload. Names not in the map are
                // ignored.
                if (m_LoadedBank[asset] == 1)
                {
                    FMODUnity.RuntimeManager.UnloadBank(asset);
                    m_LoadedBank.Remove(asset);
                }
                else
                {
                    m_LoadedBank[asset]--;
                }
            }
        }

        public void UnloadBank(TextAsset asset)
        {
            Debug.Log(asset.name);
            if (m_LoadedBank.ContainsKey(asset.name))
            {
                if (m_LoadedBank[asset.name] == 1)
                {
                    FMODUnity.RuntimeManager.UnloadBank(asset.name);
                    m_LoadedBank.Remove(asset.name);
                }
                else
                {
                    m_LoadedBank[asset.name]--;
                }
            }
        }

        public bool IsBankLoaded(string bankName)
        {
            return m_LoadedBank.ContainsKey(bankName);
        }

        /// <summary>
        /// Raises the count of both master banks by one on every call.
        /// </summary>
        public void LoadMasters()
        {
            LoadBank(masterBank);
            LoadBank(masterBankString);
        }

        TextAsset Load(string bankName)
        {
            // Bank names are looked up under an "FMOD Banks" folder inside Resources.
            return Resources.Load<TextAsset>("FMOD Banks/" + bankName);
        }

        private void Awake()
        {
            Instance = this;
            LoadBank(masterBank);
            LoadBank(masterBankString);

            RuntimeUtils.EnforceLibraryOrder();
        }
    }
}
