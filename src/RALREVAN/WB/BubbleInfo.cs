namespace RALREVAN.WB
{
    /// <summary>
    /// One bubble held by a building or person: its type, the resources it hands out when
    /// collected (null when it gives none) and its view.
    /// </summary>
    public class BubbleInfo : IDestroyable
    {
        private int m_iBubbleType;
        private ResourceCollection m_pResourceCollection;
        private BubbleView m_pBubbleView;

        public BubbleInfo(int iBubbleType, ResourceCollection pResourceCollection, BubbleView pBubbleView)
        {
            m_iBubbleType = iBubbleType;
            m_pResourceCollection = pResourceCollection;
            m_pBubbleView = pBubbleView;
        }

        public int BubbleType { get { return m_iBubbleType; } }
        public ResourceCollection ResourceCollection { get { return m_pResourceCollection; } }
        public BubbleView BubbleView { get { return m_pBubbleView; } }

        public void Destroy()
        {
            RALREVANEngine.SafeDestroy(ref m_pBubbleView);
            m_pResourceCollection = null;
        }
    }
}
