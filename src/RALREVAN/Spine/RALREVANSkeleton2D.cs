namespace RALREVAN.Spine {
	using System;
	using System.Collections.Generic;
	
	using UnityEngine;
	
	using global::Spine;
	using global::Spine.Unity;
	
	using RALREVAN;
	using RALREVAN.TK2D;

	/// <summary>
	/// A Spine skeleton shown as a 2D visual. Once the game object is destroyed, every method
	/// becomes a no-op or returns a default.
	/// </summary>
	public class RALREVANSkeleton2D : RALREVANVisual2D
	{
		//	============================================================================================================================
		//	DATA.
		private GameObject m_pGameObject_Skeleton;			//	Unity object containing the 'Skeleton'.
		private SkeletonAnimation m_pSkeletonAnim;			//	Main render component. 'SkeletonMeshRenderer'.
		private MeshRenderer m_pMeshRenderer;				//	Mesh: used to handle color fades.
		private SpineAnimationRunner m_pRunningAnimation;	//	What's playing atm?
		/// <summary>
		/// Applied on top of the caller's scale so each scale context can size the same asset
		/// differently.
		/// </summary>
		private float m_fScaleFactor;						//	Base scale factor, mutiplied by scale.

		/// <summary>
		/// Kept unflipped; the sign for flipping is applied only when written to the transform.
		/// </summary>
		private Vector2 m_vScale = new Vector2(1,1);		//	Store scale for easy access and flipping.

		//	============================================================================================================================
		//	FUNCTIONS.
		public RALREVANSkeleton2D(string strAsset, float fDepth_Local, Transform pParentTransform, 
                             string strScaleContext = null, int iLayer = 8) : base()
		{
			//	Get the animation datafile.
			SkeletonDataAsset pDataAsset = AssetBundles.AssetBundleManager.LoadAsset("spine", strAsset) as SkeletonDataAsset;
			m_pSkeletonAnim = SkeletonAnimation.NewSkeletonAnimationGameObject(pDataAsset);
			m_pGameObject_Skeleton = m_pSkeletonAnim.gameObject;
			m_pGameObject_Skeleton.layer = iLayer;
			
			//	Parent.
			m_pGameObject_Skeleton.transform.SetParent(pParentTransform);
			// Depth is set after parenting, so it is relative to the new parent.
			m_pGameObject_Skeleton.transform.SetLocalDepth(fDepth_Local);
			
			//	Get/set some components.
			m_pMeshRenderer = m_pGameObject_Skeleton.GetComponent<MeshRenderer>();
			
			//	Get Scale setup.
			m_fScaleFactor = strScaleContext == null ? 1.0f : TK2D.JSONData.Get.Tuning_TK2D.SpineScaleFactors[strScaleContext].Float;
			
			//	Scale.
			this.SetScaleXY(Vector2.one);
			this.SetPositionXY(Vector2.zero);
		}

		public GameObject Skeleton { get { return m_pGameObject_Skeleton; } }

		//	Destroy me.
		public override void Destroy() 
		{
			//	Clear the base first.
			base.Destroy();
			
			//	Destroy game object.
			RALREVANEngine.SafeDestroy(ref m_pGameObject_Skeleton);
		}

		//	Was destroyed?
		public override Boolean WasDestroyed() 
		{ 
			// Covers both destruction here and the game object being destroyed elsewhere.
			return m_pGameObject_Skeleton == null; 
		}

		//	Set flipped.
		public override void SetFlip(Boolean bFlipped) 
		{
			if(this.WasDestroyed()) return;

			//	Base.
			base.SetFlip(bFlipped);
			
			//	Set overide.
			m_pGameObject_Skeleton.transform.SetScaleXY(bFlipped ? -m_vScale.x : m_vScale.x, m_vScale.y);
		}
		
		//	Show/hide me.
		public override Boolean SetShow(Boolean bShow, Boolean bForce = false)
		{
			if(this.WasDestroyed()) return false;
			
			//	Show/hide me.
			if(base.SetShow(bShow, bForce))
			{
				//	Show our game object.
				if(m_pRunningAnimation == null || m_pRunningAnimation.Looping)
				{
					// A looping or idle skeleton is hidden by deactivating its object.
					m_pGameObject_Skeleton.gameObject.SetShow(bShow);
					m_pMeshRenderer.enabled = true;
				}
				else
				{
					// A one-shot animation keeps its object active and only hides the renderer, so
					// the animation keeps playing and its completion handler can still fire.
					m_pMeshRenderer.enabled = bShow;
					m_pGameObject_Skeleton.gameObject.SetShow(true);
				}

				if (!bShow) {
					// Frees GPU memory while hidden.
					m_pSkeletonAnim.ReleaseGPUBuffer();
				}
                
                return true;
			}
			
			//	Didn't work.
			return false;
		}
		
		//	Set vector.
		public override void SetScaleXY(Vector2 vScale) 
		{
			if(this.WasDestroyed()) return;
			
			//	Store scale.
			m_vScale = vScale * m_fScaleFactor;
			
			//	Set.
			m_pGameObject_Skeleton.transform.SetScaleXY(Flipped ? -m_vScale.x : m_vScale.x, m_vScale.y);
		}
		
		//	Get vector.
		public override Vector2 GetScaleXY() 
		{
			return this.WasDestroyed() ? Vector2.one : m_vScale / m_fScaleFactor;
		}

		//	Set new color.
		public override void SetColor(Color color) 
		{
			if(this.WasDestroyed()) return;

			//	Set color.
			m_pMeshRenderer.material.color = color;

			// The material is set before the base color, so the base sees the new color afterward.
			base.SetColor (color);
		}
		
		//	Set alpha.
		public override void SetAlpha(float fAlpha) 
		{
			if(this.WasDestroyed()) return;

			//	Set alpha.
			m_pSkeletonAnim.skeleton.a = fAlpha;

			//	Base.
			base.SetAlpha(fAlpha);
		}
		
		//	Get transform.
		public override Transform GetTransform()
		{
			return this.WasDestroyed() ? null : m_pGameObject_Skeleton.transform;
		}

		//	Are we done playing animations AND effects?
		public override Boolean AreAllAnimationsDonePlaying()
		{
			return !this.IsPlayingAnimation() && base.AreAllAnimationsDonePlaying();
		}

		public List<string> GetCurrentPlayingAnimations()
		{
			if (this.WasDestroyed ())
				return null;

			if (m_pRunningAnimation != null) {
				return m_pRunningAnimation.Animations;
			}

			return null;
		}
		
		//	Play animation.
		public void PlayAnimation(String strAnimName, Boolean bStartNow, Boolean bLoop, Action completionHandler = null)
		{
			if(this.WasDestroyed()) return;

			//	Play the animation chain.
			List<String> lst_strAnimations = new List<string>();
			lst_strAnimations.Add(strAnimName);
			this.PlayAnimationChain(lst_strAnimations, bStartNow, bLoop, completionHandler);
		}
		
		//  Play an animation chain.
		public void PlayAnimationChain(List<String> lst_strAnimations, Boolean bStartNow, Boolean bLoop, Action completionHandler = null)
		{
			if(this.WasDestroyed()) return;
			//	If already playing, stop any current playing animation.
			if(m_pRunningAnimation != null)
			{
				// A non-immediate cancel only stops looping, so the old animation may finish and
				// run its handler later.
				m_pRunningAnimation.Cancel(bStartNow);
				m_pRunningAnimation = null;
			}
			
			//	Set immediately to first frame of the animation.
			if(bStartNow)
			{
				// Clearing tracks and restoring the setup pose removes leftover bone poses from
				// the old animation before the new one starts.
				m_pSkeletonAnim.AnimationState.ClearTracks();
				m_pSkeletonAnim.Skeleton.SetToSetupPose();
			}
			
			m_pRunningAnimation = new SpineAnimationRunner(m_pSkeletonAnim.state, lst_strAnimations, completionHandler, bLoop);
			if(bStartNow)
				m_pSkeletonAnim.Update(0);

			// Forced so the show or hide rule for looping and one-shot animations is applied again
			// for the new runner.
			this.SetShow(Showing, true);
		}

		//	Cancel animation.
		public void StopAnimation(Boolean bDisableCompletionHandler = false)
		{
			if(this.WasDestroyed()) return;
			if(bDisableCompletionHandler && m_pRunningAnimation != null) m_pRunningAnimation.RemoveCompletionHandler();
			// The runner is kept, so clearing tracks can still raise its end event and completion
			// handler unless that handler was removed first.
			m_pSkeletonAnim.state.ClearTracks();
		}
		
		//  Update from previous Skeleton. //WARNING: May prove dangerous.
		public void UpdateFromPrevious(RALREVANSkeleton2D pPrevious)
		{
			if(this.WasDestroyed()) return;
			if(pPrevious != null)
			{
				if(pPrevious.m_pRunningAnimation != null)
				{
					//	Copy anims.
					m_pRunningAnimation = pPrevious.m_pRunningAnimation;
					// The runner moves to this skeleton and restarts its animations on this
					// skeleton's state; the previous skeleton loses its reference.
					m_pRunningAnimation.Reset(m_pSkeletonAnim.state, true);
					
					//	Clear pointer.
					pPrevious.m_pRunningAnimation = null;
				}
			}
		}

		//	Update animation.
		public void ForceUpdateAnimation(float fTime) 
		{
			if(this.WasDestroyed()) return;
			if(m_pSkeletonAnim != null) m_pSkeletonAnim.state.Update(fTime);
		}

		//	Does a given animation exist?
		public Boolean HasAnimation(String strAnimation) 
		{
			if(this.WasDestroyed()) return false;
			// A name not in the skeleton data returns false and is not an error.
			return m_pSkeletonAnim != null && m_pSkeletonAnim.state.Data.SkeletonData.FindAnimation(strAnimation) != null;
		}

		//	Playing animation?
		public Boolean IsPlayingAnimation()
		{
			// No runner counts as not playing.
			return m_pRunningAnimation != null && !m_pRunningAnimation.Done;
		}

		//	Set time scale.
		public override void SetTimeScale(Single fTimeScale)
		{
			//	Base.
			base.SetTimeScale(fTimeScale);

			//	Here.
			if(m_pSkeletonAnim != null) m_pSkeletonAnim.timeScale = fTimeScale;
		}

		//	Skin.
		public void SetSkin(string strSkin)
		{
			m_pSkeletonAnim.initialSkinName = strSkin;
			m_pSkeletonAnim.Skeleton.SetSkin (strSkin);
		}
	}
}
