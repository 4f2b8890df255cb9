/*
 * Turns a resource collection into on-screen doobers, one for each resource code whose behavior
 * spec produces one, spawned at a screen or grid position with a set delay between them.
 * BeginVisualTransaction starts a tracked presentation coroutine. Each created doober gets its own
 * tracked coroutine, which fires the fading callback once when the doober begins fading and ends
 * when the doober dies. After every presentation ends, the completion callback runs and Destroy
 * stops the remaining coroutines and unloads the transaction from DooberTransactionManager.
 */
namespace RALREVAN.TK2D
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    
    /// <summary> This is a set of functionality to take a transaction object and run it through all the job systems.</summary>
    public class DooberTransaction : ICoroutineTrackable, IDestroyable
    {
        public enum DooberPositionType
        {
            Grid,
            Screen
        }
        
        /// <summary>
        /// Receives the index of the resource code in the collection's order together with the
        /// fading params given to the constructor.
        /// </summary>
        public delegate void CurrentDooberFadingAction(int iResourceIndex, params object[] pParams);        
        public delegate void TransactionCompleted(params object[] pParams);
        
        private CurrentDooberFadingAction m_func_CurrentDooberFadingAction;
        private TransactionCompleted m_func_TransactionCompleted;
        
        /// <summary>
        /// Every coroutine this transaction starts goes through this group, so
        /// StopAllTrackedCoroutines can end all of them.
        /// </summary>
        private CoroutineTrackerGroup m_pCoroutineTrackerGroup = new CoroutineTrackerGroup();                
        
        private string m_strDooberContext;
        private IEnumerator m_corDooberTransactionPresentation;
        private DooberPositionType m_ePositionType;
        private ResourceCollection m_pResources;
        /// <summary>
        /// For Grid, this is the grid position that the marker's ground offset is added to; for
        /// Screen, it is the spawn point on screen.
        /// </summary>
        private Vector2 m_vCurrentPosition;
        private string m_strMarkerType;
        private string m_strMarkerGround;
        private float m_fDelayBetweenDoobers;        
        
        private object[] m_pDooberFadingParams;
        private object[] m_pTransactionCompleteParams;
        
        public DooberTransaction(ResourceCollection pCollection, Vector2 vCurrentPos, string strDooberContext, string strMarkerType, string strMakrerGround, float fDelayBetweenDoobers, 
                                 DooberPositionType ePositionType,
                                 CurrentDooberFadingAction func_CurrentDooberFadingAction = null,
                                 object[] pDooberFadingParams = null,
                                 TransactionCompleted func_TransactionCompleted = null, 
                                 object[] pTransactionCompleteParams = null)
        {    
            m_pResources = pCollection;
            m_vCurrentPosition = vCurrentPos;
            m_strDooberContext = strDooberContext;
            m_strMarkerType = strMarkerType;
            m_strMarkerGround = strMakrerGround;
            m_ePositionType = ePositionType;
            m_func_CurrentDooberFadingAction = func_CurrentDooberFadingAction;
            m_pDooberFadingParams = pDooberFadingParams;
            m_func_TransactionCompleted = func_TransactionCompleted;
            m_fDelayBetweenDoobers = fDelayBetweenDoobers;
            m_pTransactionCompleteParams = pTransactionCompleteParams;
        }
        
        public void BeginVisualTransaction()
        {
            // Any earlier presentation of this transaction is stopped first, so only one
            // presentation coroutine runs at a time.
            RALREVANEngine.Get.SafeStopCoroutine(ref m_corDooberTransactionPresentation);
            m_corDooberTransactionPresentation = this.TrackCoroutine(BeginVisualTransactionImpl());
            RALREVANEngine.Get.StartCoroutine(m_corDooberTransactionPresentation);
        }
        
        public IEnumerator TrackCoroutine(IEnumerator coroutine, string strContext = "")
        {
            return m_pCoroutineTrackerGroup.TrackCoroutine(coroutine, strContext);
        }

        public void StopAllTrackedCoroutines()
        {
            m_pCoroutineTrackerGroup.StopAllTrackedCoroutines();
        }

        public void StopAllTrackedCoroutinesForContext(string strContext)
        {
            m_pCoroutineTrackerGroup.StopAllTrackedCoroutinesForContext(strContext);
        }            
        
        public void Destroy()
        {            
            // The tracked doober coroutines are stopped before the presentation coroutine, and
            // then the manager drops this transaction.
            StopAllTrackedCoroutines();
            RALREVANEngine.Get.SafeStopCoroutine(ref m_corDooberTransactionPresentation);
            
            DooberTransactionManager.Get.UnloadDooberTransaction(this);
        }
        
        private IEnumerator BeginVisualTransactionImpl()
        {
            List<UnityEngine.Coroutine> lst_corDooberPresentations = new List<UnityEngine.Coroutine>();
            
            int iCurrentResource = 0;
            foreach (string strCurrentCode in m_pResources.GetResourceCodes())
            {                
                DooberBehaviorSpec pDooberSpec = DooberBehaviorSpecManager.Get.GetDooberBehaviorSpecForResourceCodeAndContext(strCurrentCode, m_strDooberContext);
                
                float fStart_GridHeight = 0.0f;
                ResourceDoober pCreatedDoober = null;
                
                // Different doober types require different initialization
                switch (m_ePositionType)
                {
                    case DooberPositionType.Screen:                        
                        pCreatedDoober = ResourceDooberManager.Get.CreateResourceDooberAtScreenLocation(m_vCurrentPosition, strCurrentCode, m_pResources.GetResourceCount(strCurrentCode), m_strDooberContext);                                                                        
                        break;
                        
                    case DooberPositionType.Grid:                                                                                            
                        Vector2 vGroundOffset;
                        // For the marker type and ground, the manager returns an offset from the
                        // current position and a starting height.
                        DooberTransactionManager.Get.GetGridLocationAndHeightForMarker(m_vCurrentPosition, m_strMarkerType, m_strMarkerGround, out vGroundOffset, out fStart_GridHeight);
                                                
                        // Make sure that we start off high enough that the doober appears above the source
                        fStart_GridHeight += (pDooberSpec.EjectionSpec.FadeOutDelay + pDooberSpec.EjectionSpec.FadeOutTime) * pDooberSpec.EjectionSpec.EjectSpeed_Min;
                        
                        // The starting height was raised by the distance the doober covers at its
                        // minimum eject speed during fade delay plus fade time. For example, 0.5 s
                        // plus 0.25 s at speed 100 adds 75.
                        pCreatedDoober = ResourceDooberManager.Get.CreateResourceDooberAtGridLocation(m_vCurrentPosition + vGroundOffset, strCurrentCode, m_pResources.GetResourceCount(strCurrentCode), m_strDooberContext,
                                                                                                      fStart_GridHeight);                                                                        
                        break;
                }
                
                // May be null if no doober is to be created as indicated by the BehaviorSpec
                if (pCreatedDoober != null)
                {
                    // Each presentation coroutine is kept so that the loop below can wait for all
                    // of them.
                    lst_corDooberPresentations.Add(RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(PresentDooberImpl(pCreatedDoober, iCurrentResource))));
                    // The delay applies only after a doober was actually created, so codes that
                    // make no doober add no wait.
                    yield return new WaitForSeconds(m_fDelayBetweenDoobers);
                }
                
                // The counter advances for every code, including those that make no doober, so the
                // index given to the fading action matches the code's position in the collection.
                iCurrentResource++;
            }
            
            // Every started presentation is awaited, since an earlier doober may outlive a later one.
            foreach (UnityEngine.Coroutine corDooberPresentation in lst_corDooberPresentations)
            {
                yield return corDooberPresentation;
            }

            if (m_func_TransactionCompleted != null)
            {
                m_func_TransactionCompleted(m_pTransactionCompleteParams);
            }
        
            // Destroy ends by unloading this transaction from the manager, which finishes its
            // lifetime after the completion callback.
            Destroy();
        }
        
        private IEnumerator PresentDooberImpl(ResourceDoober pDoober, int iResourceIndex)
        {            
            // Ensures the fading action fires at most once for this doober.
            bool bCalledFadingAction = false;
            
            // If we're visually transferring ourselves to another location, (handled and configured within the DooberBehaviorSpec), we
            // need to wait on the doober creating a new doober and filling it in.  
            do
            {   
                // After it's currently being destroyed (but before it's finished being destroyed), call the fading action.
                if (bCalledFadingAction == false && pDoober.HasBegunFading() == true)
                {
                    bCalledFadingAction = true;
                                        
                    if (m_func_CurrentDooberFadingAction != null)
                    {                        
                        m_func_CurrentDooberFadingAction(iResourceIndex, m_pDooberFadingParams);
                    }
                }
                
                // Being a do-while, the loop checks for fading and waits one frame before it tests
                // liveness for the first time.
                yield return CoroutineCaches.NextFrame;
            } while(ResourceDooberManager.Get.IsDooberStillAlive(pDoober));            
        }        
    }
}
