namespace FenteRel.CSD.UI
{
    /// <summary>
    /// The store, with a coin page and a key page. It is opened from another view, which comes
    /// back when the store closes.
    /// </summary>
    public class ShopView : View
    {
        public CoinPurchesView coinPurchesView;
        public KeyPurchesView keyPurchesView;

        private View m_ReturnTo;

        /// <summary>
        /// Opens the store on its key page in place of returnTo.
        /// </summary>
        public void ShowKeyPurchesView(View returnTo)
        {
            m_ReturnTo = returnTo;
            returnTo.Hide();
            Show();
            GlobalUIManager.GetView<TopBar>().Show(this);
            coinPurchesView.Hide();
            keyPurchesView.Show();
        }

        public void OnBackButton()
        {
            Hide();
            GlobalUIManager.HideView<TopBar>();
            if (m_ReturnTo)
            {
                m_ReturnTo.Show();
            }
            m_ReturnTo = null;
        }

        /// <summary>
        /// Without a view to return to, the top bar's own back applies.
        /// </summary>
        public override bool CanIGoBack()
        {
            if (!m_ReturnTo)
            {
                return true;
            }
            OnBackButton();
            return false;
        }
    }
}
