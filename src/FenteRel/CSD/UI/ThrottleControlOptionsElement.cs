/*
 * Selects a throttle control type from a list. supportedItems holds the types the current mode
 * offers, selectedOption points into it, and throttleOptions links each type to the tween of its
 * on-screen graphic. Set, Next and Prev all follow the same order: tween out the shown option,
 * update the index, tween in the new option, then raise changeEvent. Next and Prev also play
 * buttonSound first and wrap around the list.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using FenteRel.ScriptableFramework.Sound;
using FenteRel.VPExtensions;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
    using DoTweenExtension = com.FenteRel.DOTweenExtension;
    [System.Serializable]
    public class ThrottleControlChangedEvent : UnityEngine.Events.UnityEvent<ThrottleControlType> { }
    public class ThrottleControlOptionsElement : SerializedMonoBehaviour
    {
        [FoldoutGroup("Tween Objects")]
        public Dictionary<ThrottleControlType, DoTweenExtension.UITweenOdin> throttleOptions;
        [SerializeField]
        [FoldoutGroup("Change Event")]
        public ThrottleControlChangedEvent changeEvent;
        [FoldoutGroup("Sound")]
        public FmodSoundSequence buttonSound;
        [SerializeField] List<ThrottleControlType> supportedItems;
        [SerializeField] int selectedOption = 0;

        public void Set(ThrottleControlType type)
        {
            // The out-tween uses the old index before it is replaced, so the previously shown
            // graphic is hidden.
            throttleOptions[supportedItems[selectedOption]].PlayTweenOut();
            // The type is expected in supportedItems; a type outside it makes the index -1.
            selectedOption = supportedItems.IndexOf(type);
            throttleOptions[type].PlayTweenIn();
            changeEvent?.Invoke(type);
        }
        /// <summary>
        /// An empty list deactivates the object and leaves it so: there is nothing to pick.
        /// </summary>
        public void SetSupported(List<ThrottleControlType> types, ThrottleControlType selected)
        {
            if (types == null || types.Count <= 0)
            {
                this.gameObject.SetActive(false);
                return;
            }
            // The guard skips the out-tween when there is no earlier list, or when the old index
            // does not fit it.
            if (supportedItems != null && supportedItems.Count > selectedOption)
                throttleOptions[supportedItems[selectedOption]].PlayTweenOut();
            this.gameObject.SetActive(true);
            supportedItems = types;
            // Starting from 0 makes Set hide the first item of the new list. Showing [A, B] with B
            // selected plays A out and B in, and reports B.
            selectedOption = 0;
            Set(selected);
        }
        public int GetIndexOfItem(ThrottleControlType key)
        {
            // The index is taken from the dictionary keys rather than from supportedItems.
            return throttleOptions.Keys.ToList().IndexOf(key);
        }
        public void NextOptions()
        {
            buttonSound.PlaySequence();
            throttleOptions[supportedItems[selectedOption]].PlayTweenOut();
            selectedOption++;
            if (selectedOption >= supportedItems.Count)
            {
                // With two items, index 1 steps forward to 0.
                selectedOption = 0;
            }
            throttleOptions[supportedItems[selectedOption]].PlayTweenIn();
            changeEvent?.Invoke(supportedItems[selectedOption]);
        }
        public void PrevOptions()
        {
            buttonSound.PlaySequence();
            throttleOptions[supportedItems[selectedOption]].PlayTweenOut();
            selectedOption--;
            if (selectedOption < 0)
            {
                // Index 0 steps back to the last position, Count - 1.
                selectedOption = supportedItems.Count - 1;
            }
            throttleOptions[supportedItems[selectedOption]].PlayTweenIn();
            changeEvent?.Invoke(supportedItems[selectedOption]);
        }
    }
}
