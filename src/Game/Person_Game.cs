/*
 * Game-side person that adds a tutorial indicator bubble, a tap-to-collect starter award and
 * special click handling for the JailbirdJake type. Update moves the indicator through three
 * flags: AddIndicator and RemoveIndicator set the request, the tutorial message manager decides
 * when it is shown, and the bubble is created once and destroyed when showing stops. Collecting a
 * starter award bubble runs a coroutine that plays the collection animation, then spawns effects
 * and resource doobers and removes the bubble. Person_NPCPerson gives a person an NPC AI and
 * accepts one click each time it is armed.
 */
using System.Collections;
using System.Collections.Generic;

using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using RALREVAN.TK2D;
using ResourceDooberManager = RALREVAN.WB.ResourceDooberManager;
using VFXManager = RALREVAN.WB2D.VFXManager;

namespace Game
{
	public class Person_Game : Person
	{
		/// <summary>
		/// Context key passed to every tutorial message manager call, so the indicator registers
		/// and unregisters under the same name.
		/// </summary>
		private const string c_strMessageContext = "PersonIndicator";
		//Variables
		private bool m_bUpdating = true;
		private BubbleInfo m_pBubble_Indicator = null;
		/// <summary>
		/// Indicator state: requested (this flag), registered with the tutorial message manager
		/// (showing), and bubble created (visible).
		/// </summary>
		private bool m_bShouldShowIndicator = false;
		private bool m_bShowingIndicator = false;
		private bool m_bIndicatorVisible = false;

		//Constructors
		public Person_Game() : base() {}
		public Person_Game(PersonSpec pSpec, WorldObject_Walkable pWalkableObject, WorldObjectPedFlowPointSpec pPoint, PersonIdentity pPersonIdentity)
			: base(pSpec, pWalkableObject, pPoint, pPersonIdentity) {}

		//Properties
		public bool Updating
		{
			set { m_bUpdating = value; }
		}

		//Public Functions
		public override void Update(float fDeltaTime)
		{
			// When Updating is false, the base update and all indicator handling are skipped, so
			// the indicator state stays frozen.
			if (m_bUpdating)
			{
				base.Update(fDeltaTime);
				if (!m_bShowingIndicator)
				{
					if (m_bShouldShowIndicator && TutorialMessageManager.Get.ShouldShowTutorialIndicator(c_strMessageContext))
					{
						m_bShowingIndicator = true;
						TutorialMessageManager.Get.AddTutorialIndicator(c_strMessageContext);
					}
				}
				else
				{
					if (m_bShouldShowIndicator)
					{
						// A registered indicator stays until the manager says to stop. The request
						// flag stays set, so a later frame can register it again if the manager
						// allows.
						if (!TutorialMessageManager.Get.ShouldContinueShowingTutorialIndicator())
						{
							m_bShowingIndicator = false;
							TutorialMessageManager.Get.RemoveTutorialIndicator(c_strMessageContext);
						}
					}
					else
					{
						m_bShowingIndicator = false;
					}
				}

				if (m_bShowingIndicator)
				{
					UpdateIndicatorBubble(fDeltaTime);
				}
				else
				{
					// Runs every frame the indicator is not shown. The null check makes repeat
					// calls do nothing, and clearing visible lets a new bubble be created later.
					DestroyIndicatorBubble();
					m_bIndicatorVisible = false;
				}
			}
		}

		public bool TryCollect_StarterPerson_Award(BubbleView pBubbleView)
		{
			if (TutorialManager.Get.CanCollectStarterAward())
			{
				return TryCollectBubble(pBubbleView);
			}
			return false;
		}

		public bool TryCollectBubble(BubbleView pBubbleView)
		{
			// Only the first bubble whose view matches is considered; a match of any other type
			// ends the search and returns false.
			foreach (BubbleInfo pBubbleInfo in m_lst_pBubbleInfos)
			{
				if (pBubbleInfo.BubbleView == pBubbleView)
				{
					if (pBubbleInfo.BubbleType == (int)BubbleType.StarterPerson_Award)
					{
						// The bubble stays in the list until the coroutine removes it at the end
						// of the collection.
						RALREVANEngine.Get.StartCoroutine(PersonManager.Get.TrackCoroutine(StarterPersonAward_Collection(pBubbleInfo), string.Empty));
						return true;
					}
					break;
				}
			}
			return false;
		}

		public void AddIndicator()
		{
			m_bShouldShowIndicator = true;
		}

		public void RemoveIndicator()
		{
			if (m_bShowingIndicator)
			{
				TutorialMessageManager.Get.RemoveTutorialIndicator(c_strMessageContext);
			}
			m_bShouldShowIndicator = false;
			m_bShowingIndicator = false;
		}

		public override bool HandleClicked()
		{
			PersonIdentity_Game pIdentity = PersonIdentity as PersonIdentity_Game;
			// JailbirdJake clicks go to its manager and count as handled without the base click
			// behavior.
			if (pIdentity.PersonType == PersonType.JailbirdJake)
			{
				JailbirdJakeManager.Get.CollectFromPerson();
				return true;
			}
			else
			{
				return base.HandleClicked();
			}
		}

		//Private Functions - Indicator
		private void CreateIndicatorBubble()
		{
			// Bubbles are created and removed only in the home world; elsewhere both methods do
			// nothing.
			if (GameLogic.Get.IsInHomeWorld())
			{
				if (m_pBubble_Indicator == null)
				{
					m_pBubble_Indicator = BubbleFactory.Get.CreateBubble_Indicator(this);
					AddBubble(m_pBubble_Indicator);
				}
			}
		}

		private void DestroyIndicatorBubble()
		{
			if (GameLogic.Get.IsInHomeWorld())
			{
				if (m_pBubble_Indicator != null)
				{
					RemoveBubble(m_pBubble_Indicator);
					m_pBubble_Indicator = null;
				}
			}
		}

		private void UpdateIndicatorBubble(float fDeltaTime)
		{
			if (!m_bIndicatorVisible)
			{
				CreateIndicatorBubble();
				m_bIndicatorVisible = true;
			}
		}

		//Coroutines
		private IEnumerator StarterPersonAward_Collection(BubbleInfo pBubbleInfo)
		{
			string[] ary_strAssetNames = JSONData.Get.AssetMap_Game.CoinHarvest_CollectionAnimations;
			BubbleView_2D pBubbleView_2D = pBubbleInfo.BubbleView as BubbleView_2D;
			// The first collection frame is shown as a decal right away. The full frame list then
			// plays once on it at the asset map's frame rate, and the loop below waits frame by
			// frame until it ends.
			tk2dSprite pCollectionAnimation = pBubbleView_2D.CreateDecal(ary_strAssetNames[0], JSONData.Get.Tuning_Game.BubbleViewBehaviors.CoinHarvest_CollectionAnimation.GetOffset(0), JSONData.Get.Tuning_Game.BubbleViewBehaviors.CoinHarvest_CollectionAnimation.GetScale(0), -1f);
			pBubbleView_2D.Button.Hide();
			AudioManager.Get.PlayAudio(AudioClipContext.Rent_TapToCollect);
			TK2DFactory.Get.CreateAnimatorForSprite(pCollectionAnimation);
			tk2dSpriteAnimationClip pAnimClip = TK2DFactory.Get.CreateAnimationClip(null, ary_strAssetNames, tk2dSpriteAnimationClip.WrapMode.Once);
			pCollectionAnimation.GetAnimator().Play(pAnimClip);
			pCollectionAnimation.GetAnimator().ClipFps = JSONData.Get.AssetMap_Game.CoinHarvest_CollectionAnimationFPS;

			while (pCollectionAnimation.GetAnimator().IsPlaying(pAnimClip))
			{
				yield return CoroutineCaches.NextFrame;
			}
			AudioManager.Get.PlayAudio(AudioClipContext.Rent_Collection);

			UnityEngine.Vector2 vScreenPosition = WorldView.Get.GetScreenPositionFromGridLocation(GridLocation);
			// Raises the grid location's screen position by the bubble root's Y position, so
			// doobers start near the bubble.
			vScreenPosition.y += pBubbleView_2D.RootObject.transform.GetPositionY();

			JSON_Tuning_WB2D._BubbleViewBehavior pBehavior = JSONData.Get.Tuning_Game.BubbleViewBehaviors.StarterPerson_Award;
			PersonView_2D pView = View as PersonView_2D;
			VFXManager.RALREVANParticleSystem pParticleSystem = VFXManager.Get.CreateVFX("ResourceCollection_Explosion", pView.GetParentObject().gameObject.transform, pBehavior.GetOffset(0), 0, "World", -1);
			VFXManager.Get.RegisterVFX(pParticleSystem);

			// Doobers read the bubble's resource collection before RemoveBubble drops it, and the
			// collected event fires last.
			ResourceDooberManager.Get.CreateResourceDoobersAtScreenLocation(vScreenPosition, pBubbleInfo.ResourceCollection, "MrMonopolyCoinCollection");
			RemoveBubble(pBubbleInfo);
			EventHandler.Get.Notify_Collected_StarterRewards();
		}
	}

	public class Person_NPCPerson : Person_Game
	{
		//Variables
		private bool m_bWaitingForClick = false;

		//Constructors
		public Person_NPCPerson(PersonSpec pSpec, WorldObject_Walkable pWalkableObject, WorldObjectPedFlowPointSpec pPoint, WorldObject_Walkable pDestinationWalkable, WorldObjectPedFlowPointSpec pDestinationNode, PersonIdentity pPersonIdentity = null)
			: base(pSpec, pWalkableObject, pPoint, pPersonIdentity)
		{
			// Both ped flow points are cast to WorldObjectPedFlowNodeSpec, so other spec types
			// make these casts throw InvalidCastException.
			AI = new PersonAI_NPCPerson(this, pWalkableObject, (WorldObjectPedFlowNodeSpec)pPoint, pDestinationWalkable, (WorldObjectPedFlowNodeSpec)pDestinationNode);
		}

		//Properties
		public bool ReadyForClick
		{
			set { m_bWaitingForClick = value; }
		}

		public bool WaitingForClick
		{
			get { return m_bWaitingForClick; }
		}

		//Public Functions
		public override bool HandleClicked()
		{
			// A click is accepted only while the person is armed through ReadyForClick. Accepting
			// it disarms the person and passes the click to the AI, so later clicks return false
			// until it is armed again; base click handling is not used.
			if(m_bWaitingForClick)
			{
				m_bWaitingForClick = false;
				AI.HandleClicked();
				return true;
			}
			return false;
		}
	}
}
