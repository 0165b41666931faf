using System.Collections;
using com.FenteRel.DOTweenExtension;
using DG.Tweening;
using I2.Loc;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Base of every screen and popup. Show and Hide turn the view's GameObject on and off, playing
    /// its UITweenOdin in and out where it has one; the object is turned off once the out tween ends.
    /// </summary>
    public class View : SerializedMonoBehaviour
    {
        /// <summary>
        /// Set by the blur helper itself when it wakes.
        /// </summary>
        public static UIBlurImageHelper uiBlur;

        public MaskType maskType;
        /// <summary>
        /// Taken from the view's own GameObject in Awake when not assigned.
        /// </summary>
        public UITweenOdin uiTween;

        private UIManager m_UIManager;
        private GarageUIManager m_GarageUIManager;
        private bool m_Hiding;
        private Coroutine m_HideRoutine;
        private static EventSystem m_EventSystem;

        #region Shortcuts
        /// <summary>
        /// The event system found first, kept while it exists, so it is still there to turn back
        /// on after it was disabled (EventSystem.current is null then).
        /// </summary>
        public static EventSystem CurrentEventSystem
        {
            get
            {
                if (!m_EventSystem)
                {
                    m_EventSystem = EventSystem.current;
                }
                return m_EventSystem;
            }
        }

        public static DataManager DataManager
        {
            get { return Manager.DataManager; }
        }

        public static GarageCarManager GarageCarManager
        {
            get { return Manager.GarageCarManager; }
        }

        public static AdManager AdManager
        {
            get { return Manager.AdManager; }
        }

        public static UnityAnalyticsManager UnityAnalyticsManager
        {
            get { return Manager.GetManager<UnityAnalyticsManager>(); }
        }

        public GlobalUIManager GlobalUIManager
        {
            get { return Manager.GlobalUIManager; }
        }

        /// <summary>
        /// Null outside the garage scene.
        /// </summary>
        public GarageUIManager GarageUIManager
        {
            get
            {
                if (!m_GarageUIManager)
                {
                    m_GarageUIManager = Manager.GetManager<GarageUIManager>();
                }
                return m_GarageUIManager;
            }
        }

        /// <summary>
        /// The UI manager this view belongs to: the nearest one among its parents unless one was
        /// given.
        /// </summary>
        public UIManager UIManager
        {
            get
            {
                if (!m_UIManager)
                {
                    m_UIManager = gameObject.GetComponentInParent<UIManager>(true);
                }
                return m_UIManager;
            }
            protected set
            {
                m_UIManager = value;
            }
        }
        #endregion

        /// <summary>
        /// Shown and not on its way out.
        /// </summary>
        public bool Active
        {
            get { return gameObject.activeSelf && !m_Hiding; }
        }

        #region Unity Callbacks
        public virtual void Awake()
        {
            if (!uiTween)
            {
                uiTween = GetComponent<UITweenOdin>();
            }
        }

        public virtual void OnEnable()
        {
        }

        public virtual void Start()
        {
        }

        public virtual void OnDisable()
        {
        }

        public virtual void OnDestroy()
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Parameterless form for buttons and ShowView.
        /// </summary>
        public void Show()
        {
            Show(false);
        }

        public virtual void Show(bool isOptionalTween = false)
        {
            // A hide still running is cancelled, so the view stays on.
            m_Hiding = false;
            if (m_HideRoutine != null)
            {
                StopCoroutine(m_HideRoutine);
                m_HideRoutine = null;
            }
            gameObject.SetActive(true);
            if (uiTween)
            {
                uiTween.PlayTweenIn(isOptionalTween && uiTween.enableOptionalInTween);
            }
        }

        public virtual void Hide(bool isOptionalTween = false)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            if (uiTween && gameObject.activeInHierarchy)
            {
                m_Hiding = true;
                if (m_HideRoutine != null)
                {
                    StopCoroutine(m_HideRoutine);
                }
                uiTween.PlayTweenOut(isOptionalTween && uiTween.enableOptionalOutTween);
                m_HideRoutine = StartCoroutine(DisableAfterTween(uiTween.Sequence));
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Asked before a back press leaves this view; a view that handles back itself returns
        /// false.
        /// </summary>
        public virtual bool CanIGoBack()
        {
            return true;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Shows an I2 term on a text through the text's Localize component (added when missing),
        /// so the text follows language changes.
        /// </summary>
        protected static void SetTerm(TMP_Text text, string term)
        {
            Localize localize = text.GetComponent<Localize>();
            if (!localize)
            {
                localize = text.gameObject.AddComponent<Localize>();
            }
            localize.SetTerm(term);
        }
        #endregion

        #region Private Methods
        IEnumerator DisableAfterTween(Sequence sequence)
        {
            while (sequence.IsPlaying())
            {
                yield return null;
            }
            m_Hiding = false;
            m_HideRoutine = null;
            gameObject.SetActive(false);
        }
        #endregion
    }
}
