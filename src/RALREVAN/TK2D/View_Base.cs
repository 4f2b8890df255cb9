/*
 * Base for views built from tk2d text and sprites. Create makes a root object at a given depth and
 * records the render layer; each CreateText or CreateSprite then builds an element under a parent
 * looked up by ID, the root by default, and records its transform under a new ID. Destroy destroys
 * every recorded object and empties the registry, which IsShowing checks through its root entry.
 * Subclasses override GetLocalDepthFromID and Update. The tracker group is created lazily by
 * whichever tracking method runs first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RALREVAN.Util;

namespace RALREVAN.TK2D
{
	public class View_Base : ICoroutineTrackable, IDestroyable
	{
        // vars ////////////////////////////////////////////////
        private Dictionary<string, Transform> m_dct_strID_to_pTransform = new Dictionary<string, Transform>();
        /// <summary>
        /// Created lazily by each tracking method, so it may be null until one of them is called.
        /// </summary>
        private CoroutineTrackerGroup m_pCoroutineTrackerGroup;
        private int m_iCurrentRenderLayer;

        // public functions ////////////////////////////////////
        public View_Base()
        {
        }

        public IEnumerator TrackCoroutine(IEnumerator coroutine, string strContext = "")
        {
            m_pCoroutineTrackerGroup = m_pCoroutineTrackerGroup ?? new CoroutineTrackerGroup();
            return m_pCoroutineTrackerGroup.TrackCoroutine(coroutine, strContext);
        }

        public void StopAllTrackedCoroutines()
        {
            m_pCoroutineTrackerGroup = m_pCoroutineTrackerGroup ?? new CoroutineTrackerGroup();
            m_pCoroutineTrackerGroup.StopAllTrackedCoroutines();
        }

        public void StopAllTrackedCoroutinesForContext(string strContext)
        {
            m_pCoroutineTrackerGroup = m_pCoroutineTrackerGroup ?? new CoroutineTrackerGroup();
            m_pCoroutineTrackerGroup.StopAllTrackedCoroutinesForContext(strContext);
        }

        /// <summary>
        /// Must run before any CreateText or CreateSprite that relies on the default root parent. A
        /// second call without Destroy throws on the duplicate "Root" key.
        /// </summary>
        public void Create(string strRenderLayer, int iMinDepth, string strTreatmentID = null, Transform pParentTransform = null)
        {
            string strName = null;
            // LayerMask.NameToLayer returns -1 for an unknown name, and that value then becomes
            // the default layer for created elements.
            m_iCurrentRenderLayer = LayerMask.NameToLayer(strRenderLayer);

            GameObject pRootObject = MTLTK2D.Get.CreateEmptyGameObject(strName, (pParentTransform == null) ? MTLTK2D.Get.ParentObject : pParentTransform.gameObject);
            pRootObject.transform.SetLocalDepth(iMinDepth);
            m_dct_strID_to_pTransform.Add("Root", pRootObject.transform);
        }

        /// <summary>
        /// Clearing the registry removes "Root", so IsShowing turns false and Create can run again.
        /// </summary>
        public virtual void Destroy()
        {
            foreach (KeyValuePair<string, Transform> pPair in m_dct_strID_to_pTransform)
            {
                GameObject pTransformObject = pPair.Value.gameObject;
                MTLTK2D.SafeDestroy(ref pTransformObject);
            }

            m_dct_strID_to_pTransform.Clear();
        }

        public RALREVANText CreateText(string strTextID, string strDepthID, RALREVANText.JSON_TextConfig jTextConfig, string strText = null, string strParentID = null, int? iRenderLayer = null)
        {
            // Text takes its layer as a constructor argument. Element IDs must be unique:
            // Dictionary.Add throws on a repeated ID, including "Root".
            RALREVANText pText = new RALREVANText(jTextConfig, GetLocalDepthFromID(strDepthID), m_dct_strID_to_pTransform.TryGetValueOrReturnDefault(strParentID ?? "Root"), iRenderLayer.HasValue ? iRenderLayer.Value : m_iCurrentRenderLayer, strText);
            m_dct_strID_to_pTransform.Add(strTextID, pText.transform);
            return pText;
        }

        public RALREVANSprite CreateSprite(string strSpriteID, string strDepthID, RALREVANSprite.JSON_SpriteConfig jSpriteConfig, string strAsset = null, string strParentID = null, int? iRenderLayer = null)
        {
            // The render layer is pushed only around the sprite constructor and popped right
            // after, so the override applies to this sprite alone.
            MTLTK2D.Get.PushRenderLayer(iRenderLayer.HasValue ? iRenderLayer.Value : m_iCurrentRenderLayer);
            RALREVANSprite pNewSprite = new RALREVANSprite(jSpriteConfig, GetLocalDepthFromID(strDepthID), m_dct_strID_to_pTransform.TryGetValueOrReturnDefault(strParentID ?? "Root"), strAsset);
            MTLTK2D.Get.PopRenderLayer();

            m_dct_strID_to_pTransform.Add(strSpriteID, pNewSprite.GetTransform());
            return pNewSprite;
        }

        // public virtual functions ////////////////////////////
        public virtual void Update(float fDeltaTime)
        {}

        // public accessors ////////////////////////////////////
        public bool IsShowing()
        {
            // Showing means a root is registered and the lookup returns a non-null transform.
            return m_dct_strID_to_pTransform.TryGetValueOrReturnDefault("Root") != null;
        }


        // protected virtual functions /////////////////////////
        protected virtual float GetLocalDepthFromID(string strDepthID)
        {
            // The base returns 0 for every depth ID, so all elements share one local depth unless
            // a subclass maps IDs to depths.
            return 0f;
        }


        // private functions ///////////////////////////////////
        private Transform GetTransformFromID(string strTransformID)
        {
            return m_dct_strID_to_pTransform.TryGetValueOrReturnDefault(strTransformID);
        }

	}

}
