namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Chat panel opened over another view, which comes back when the panel closes.
    /// </summary>
    public class ChattingView : View
    {
        private View m_ReturnTo;

        public void Show(View returnTo)
        {
            m_ReturnTo = returnTo;
            Show();
        }

        public void OnCloseButton()
        {
            Hide();
            if (m_ReturnTo)
            {
                m_ReturnTo.Show();
            }
            m_ReturnTo = null;
        }

        public override bool CanIGoBack()
        {
            OnCloseButton();
            return false;
        }
    }
}
