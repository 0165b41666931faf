using System;
using System.Collections.Generic;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// A manager of one UI root: it finds its views among its children (inactive ones too) and
    /// shows or hides them by type.
    /// </summary>
    public abstract class UIManager : Manager
    {
        private Dictionary<Type, View> m_Views;

        public override void Awake()
        {
            base.Awake();
            FindViews();
        }

        /// <summary>
        /// Looks the children up again when the type is not known yet, so views added after Awake
        /// are found too. Null when no child view has this exact type.
        /// </summary>
        public T GetView<T>() where T : View
        {
            View view;
            if (m_Views == null || !m_Views.TryGetValue(typeof(T), out view) || !view)
            {
                FindViews();
                m_Views.TryGetValue(typeof(T), out view);
            }
            return view as T;
        }

        public void ShowView<T>() where T : View
        {
            GetView<T>().Show();
        }

        public void HideView<T>() where T : View
        {
            GetView<T>().Hide();
        }

        /// <summary>
        /// The first view of each type in hierarchy order is kept.
        /// </summary>
        private void FindViews()
        {
            m_Views = new Dictionary<Type, View>();
            foreach (View view in GetComponentsInChildren<View>(true))
            {
                if (!m_Views.ContainsKey(view.GetType()))
                {
                    m_Views.Add(view.GetType(), view);
                }
            }
        }
    }
}
