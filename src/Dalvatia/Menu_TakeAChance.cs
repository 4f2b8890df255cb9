/*
 * Runs a scratch-card bonus menu as a per-frame state machine. Create builds one scratchable entry
 * per configured position, each holding one reward, and either starts a fresh round or rebuilds
 * the view from the board's saved progress. Scratch callbacks move the menu from waiting to
 * revealing. Update then fades the scratch layer, moves the reward icon to the center behind a
 * darkening fader, and turns it into a doober when the fader is tapped. After the doober is gone
 * and a subclass-defined delay passes, the menu closes if every entry is claimed, or offers a
 * close button and a paid extra scratch that re-enables the unclaimed entries. m_eState,
 * m_fTimeInState and m_iCurrentScratcherIndex are shared by Update and the callbacks, and each
 * step is reported to BoardGamePresentation.
 */
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.TK2D;

namespace Dalvatia
{
    public abstract class 
    Menu_TakeAChance
    :   RALREVAN.TK2D.Menu_Base
    {
        // ------------------------------------------------------------------
        // Auto-singleton approach: 
        // - Why not C# singleton? Because then I would have to set this null when 
        // scenes transition.
        // - Because this should be sceneless, and getting reset when the 
        // game object is destroyed, this gives us simplicity equal to 
        // a C# singleton, but with the semantics of the game object on transitions.
        private static Menu_TakeAChance s_instance = null;
        public 
        Menu_TakeAChance()
        {
            s_instance = this;
        }
        static
        Menu_TakeAChance()
        {
        }
        /// <summary>
        /// The finalizer clears the static reference only while it still points at this object.
        /// </summary>
        ~Menu_TakeAChance()
        {
            System.Threading.Interlocked.CompareExchange( ref s_instance, null, this );
        }
        /// <summary>
        /// Returns the most recently constructed menu; it is null before any is built, or after the
        /// finalizer of the stored instance has run.
        /// </summary>
        public static Menu_TakeAChance
        Get
        {
            get { return s_instance; }
        }
        // ------------------------------------------------------------------

        public override int 
        ResolveLocalSpriteDepth(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            // Maps each base-menu depth slot to this menu's number from the LocalSpriteDepth enum
            // below; for example, Button maps to 33 and Background maps to 39.
            switch(eLocalSpriteDepth)
            {
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Scroller_Min:
                {
                    return (int)LocalSpriteDepth.Scroller_Min;
                }
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Scroller_Max:
                {
                    return (int)LocalSpriteDepth.Scroller_Max;
                }

                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.ButtonDecal:
                {
                    return (int)LocalSpriteDepth.ButtonDecal;
                }
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Button:
                {
                    return (int)LocalSpriteDepth.Button;
                }
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Text:
                {
                    return (int)LocalSpriteDepth.Text;
                }
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Text_Outline:
                {
                    return (int)LocalSpriteDepth.Text_Outline;
                }
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Front:
                {
                    return (int)LocalSpriteDepth.Rectangle_Front;
                }
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Mid:
                {
                    return (int)LocalSpriteDepth.Rectangle_Mid;
                }
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Back:
                {
                    return (int)LocalSpriteDepth.Rectangle_Back;
                }
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Background:
                {
                    return (int)LocalSpriteDepth.Background;
                }
            }

            // Any base slot without a case above falls back to Scroller_Min, which is 0.
            return (int)LocalSpriteDepth.Scroller_Min;
        }
        /// <summary>
        /// Local depth numbers for every sprite group in this menu. Each _Min/_Max pair reserves a
        /// contiguous range, such as 13 to 21 for the purchase button and 26 to 31 for a
        /// scratchable entry, and no range overlaps the single slots around it.
        /// </summary>
        public enum
        LocalSpriteDepth
        {
            UNSPECIFIED = -1,
            Scroller_Min = 0,
            Scroller_Max = 12,

            ButtonWithCost_Min = 13,
            ButtonWithCost_Max = 21,

            RewardText = 22,
            RewardTextOutline = 23,
            RewardIcon = 24,
            MenuFader = 25,

            View_ScratchableEntry_Min = 26,
            View_ScratchableEntry_Max = 31,

            ButtonDecal = 32,
            Button = 33,
            Text = 34,
            Text_Outline = 35,

            Rectangle_Front = 36,
            Rectangle_Mid = 37,
            Rectangle_Back = 38,
            Background = 39,

            /// <summary>
            /// COUNT is one past LAST, and LAST equals Background, the highest slot.
            /// </summary>
            COUNT = 40,
            LAST = 39,

        }

        /// <summary>
        /// One entry per scratch position, using the same indices as m_lst_pRewards and the board's
        /// ScratcherIndices.
        /// </summary>
        private List<View_ScratchableEntry> m_lst_pScratchables = new List<View_ScratchableEntry>();
        /// <summary>
        /// Indices of entries whose reward has been claimed or restored as claimed. Its count
        /// compared with m_lst_pScratchables.Count decides between offering another scratch and
        /// closing.
        /// </summary>
        private HashSet<int> m_set_iRewardsReceived = new HashSet<int>();

        private State m_eState = State.WaitingForScratch;
        /// <summary>
        /// SetState resets this to 0 and Update adds each frame's delta to it, so a value of 0
        /// marks a state's first frame.
        /// </summary>
        private float m_fTimeInState = 0;
        /// <summary>
        /// Index of the entry being scratched or revealed; it stays -1 until a scratch starts or a
        /// resumed state sets it.
        /// </summary>
        private int m_iCurrentScratcherIndex = -1;

        /// <summary>
        /// Reward icon and count text taken over from the revealed entry so they can be moved to
        /// the center. Both are destroyed once the doober replaces them.
        /// </summary>
        private tk2dSprite m_pSprite_Reward = null;
        private RALREVAN.TK2D.RALREVANText m_pText_Reward_Count = null;

        private RALREVAN.TK2D.UIButtonWithCost m_pButtonWithCost = null;

        /// <summary>
        /// Position and scale of the reward icon when it was taken over. The move, the doober spawn
        /// point and the orientation handler all measure from this position.
        /// </summary>
        private UnityEngine.Vector2 m_vStartPos_Reward = UnityEngine.Vector2.zero;
        private float m_fStartScale_Reward = 0;

        /// <summary>
        /// Rewards in the same order as the scratch entries, so entry i shows and grants
        /// m_lst_pRewards[i].
        /// </summary>
        private List<RALREVAN.ResourceCollection> m_lst_pRewards = new List<RALREVAN.ResourceCollection>();

        /// <summary>
        /// Cost of the next extra scratch, fetched again each time the purchase button is built.
        /// </summary>
        private RALREVAN.ResourceCollection m_pScratchAgainCost = null;

        /// <summary>
        /// Full-screen button that serves as a darkening fader and as the tap target that sends the
        /// reward doober on its way.
        /// </summary>
        private RALREVAN.TK2D.Button m_pButton_MenuFader = null;

        /// <summary>
        /// The doober currently flying. Notify_DooberDestroyed sets it to null, and Update polls
        /// for that.
        /// </summary>
        private RALREVAN.TK2D.ResourceDoober m_pDoober = null;

        private RALREVAN.TK2D.Button m_pButton_Close = null;
        private tk2dSprite m_pSprite_Close = null;

        /// <summary>
        /// Each value is one step of a reveal cycle. SetState zeroes the timer on entry, while a
        /// few transitions assign m_eState directly into states whose Update branch does not read
        /// the timer.
        /// </summary>
        private enum
        State
        {
            WaitingForScratch,
            Scratching,
            FadingOutScratchableArea,
            MovingRewardToCenter,
            WaitingForRewardTap,
            WaitingForRewardDooberToFinish,
            DelayAfterDoober,
            FadingOutMenuFader,
            PresentCloseButtonAndPurchaseButton,
            WaitingForCloseOrPurchase,
            RemoveCloseButtonAndPurchaseButton,
            ClosingMenu,
        }

        /// <summary>
        /// Their ToString names are the keys of the text slots this menu uses with SetText, GetText
        /// and ClearText.
        /// </summary>
        private enum
        TextType
        {
            Title,
            ScratchAgain,
        }
        
        public void
        Create()
        {
            JSON_Menus.JSON_TakeAChance pTakeAChanceData = JSONData.Get.Menus.TakeAChance;

            // Everything created up to the matching PopRenderLayer is built while render layer 10
            // is pushed.
            RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer(10);
            {
                // -------------------------------------------------------------------
                base.Create(  "Menu Take A Chance",
                              SpriteDepths.Get.Menu_TakeAChance_MinDepth,
                              SpriteDepths.Get.Menu_TakeAChance_TouchInterceptor,
                              pTakeAChanceData.MenuConfig );

                // -------------------------------------------------------------------
                this.SetText(
                        Menu_TakeAChance.TextType.Title.ToString(),
                         pTakeAChanceData.TextConfig_Title,
                         pTakeAChanceData.TextKey_Title.LocalizeKey() );

                // -------------------------------------------------------------------
                int iScratchableCount = pTakeAChanceData.PosArray_Scratchables.Length;
                // Resets the cycle before the round is either started fresh or rebuilt from saved
                // progress.
                this.SetState(State.WaitingForScratch);
                m_set_iRewardsReceived.Clear();

                m_iCurrentScratcherIndex = -1;

                // When the board is already mid-round, the saved rewards are copied so each entry
                // shows the same reward as before. Otherwise three fresh rewards are fetched and
                // shuffled, so each position's reward is random.
                if(BoardGamePresentation.Get.IsInTakeAChance())
                {
                    var pTakeAChanceState = BoardGamePresentation.Get.GetTakeAChanceState();
                    this.m_lst_pRewards = new List<RALREVAN.ResourceCollection>(pTakeAChanceState.Rewards);
                }
                else
                {
                    this.m_lst_pRewards.Clear();

                    this.m_lst_pRewards.Add( RALREVAN.EconomyManager.Get.GetResourceCollection( "DiceRoll_TakeAChance_Bad", null ) );
                    this.m_lst_pRewards.Add( RALREVAN.EconomyManager.Get.GetResourceCollection( "DiceRoll_TakeAChance_Fair",  null ) );
                    this.m_lst_pRewards.Add( RALREVAN.EconomyManager.Get.GetResourceCollection( "DiceRoll_TakeAChance_Good", null ) );

                    this.m_lst_pRewards.Shuffle();
                }

                // Entry i gets reward i, so the reward list must hold at least as many rewards as
                // there are configured positions. Each collection's single resource and its count
                // are what the entry displays.
                for(int i = 0; i < iScratchableCount; i++)
                {
                    RALREVAN.ResourceCollection pScratchedCollection = m_lst_pRewards[i];
                    View_ScratchableEntry pScratchable = new View_ScratchableEntry(this.PositionParent,
                                                                                   (int)LocalSpriteDepth.View_ScratchableEntry_Min,
                                                                                   i,
                                                                                   pScratchedCollection.GetOnlyResource(),
                                                                                   pScratchedCollection.GetResourceCountOfOnlyResource(),
                                                                                   this.OnScratcherDown,
                                                                                   this.OnScratcherReveal );
                    pScratchable.EnableScratching();
                    m_lst_pScratchables.Add( pScratchable );
                }

                // -------------------------------------------------------------------
            }
            RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();

            // Rebuilds the view to match the board's saved step. ScratcherIndices lists the
            // entries picked so far, in order. Earlier picks are shown as already collected, a
            // picked but unapplied reward replays from the fade-out, and an applied reward goes
            // straight to the close and purchase buttons.
            if(BoardGamePresentation.Get.IsInTakeAChance())
            {
                var eBoardState = BoardGamePresentation.Get.GetState();
                var pTakeAChanceState = BoardGamePresentation.Get.GetTakeAChanceState();

                if(      eBoardState == BoardGamePresentation.State.TakeAChance_MIN)
                {
                    // Menu was just animating its way in...
                }
                else if( eBoardState == BoardGamePresentation.State.TakeAChance_FirstChoice_Selected )
                {
                    this.DisableAllScratchers();

                    // The first pick was selected but its reward not yet applied, so its reveal is
                    // replayed from the fade-out step.
                    m_iCurrentScratcherIndex = pTakeAChanceState.ScratcherIndices[0];

                    this.SetState( State.FadingOutScratchableArea );
                }
                else if( eBoardState == BoardGamePresentation.State.TakeAChance_FirstChoice_RewardApplied )
                {
                    this.DisableAllScratchers();
                    this.RestoreScratcherToCollectedState( pTakeAChanceState.ScratcherIndices[0] );

                    this.SetState( State.PresentCloseButtonAndPurchaseButton );
                }
                else if( eBoardState == BoardGamePresentation.State.TakeAChance_SecondChoice_Ready )
                {
                    // A second pick is now allowed, so only the first entry is restored and the
                    // others stay scratchable in WaitingForScratch.
                    this.RestoreScratcherToCollectedState( pTakeAChanceState.ScratcherIndices[0] );
                }
                else if( eBoardState == BoardGamePresentation.State.TakeAChance_SecondChoice_Selected )
                {
                    this.RestoreScratcherToCollectedState( pTakeAChanceState.ScratcherIndices[0] );
                    this.DisableAllScratchers();

                    m_iCurrentScratcherIndex = pTakeAChanceState.ScratcherIndices[1];

                    this.SetState( State.FadingOutScratchableArea );
                }
                else if( eBoardState == BoardGamePresentation.State.TakeAChance_SecondChoice_RewardApplied )
                {
                    this.DisableAllScratchers();
                    this.RestoreScratcherToCollectedState( pTakeAChanceState.ScratcherIndices[0] );
                    this.RestoreScratcherToCollectedState( pTakeAChanceState.ScratcherIndices[1] );

                    this.SetState( State.PresentCloseButtonAndPurchaseButton );
                }
                else if( eBoardState == BoardGamePresentation.State.TakeAChance_ThirdChoice_Ready )
                {
                    this.RestoreScratcherToCollectedState( pTakeAChanceState.ScratcherIndices[0] );
                    this.RestoreScratcherToCollectedState( pTakeAChanceState.ScratcherIndices[1] );
                }
                else if( eBoardState == BoardGamePresentation.State.TakeAChance_ThirdChoice_Selected )
                {
                    this.RestoreScratcherToCollectedState( pTakeAChanceState.ScratcherIndices[0] );
                    this.RestoreScratcherToCollectedState( pTakeAChanceState.ScratcherIndices[1] );
                    this.DisableAllScratchers();

                    m_iCurrentScratcherIndex = pTakeAChanceState.ScratcherIndices[2];

                    this.SetState( State.FadingOutScratchableArea );
                }
                else if( eBoardState == BoardGamePresentation.State.TakeAChance_ThirdChoice_RewardApplied )
                {
                }
            }
            else
            {
                // Only a fresh round reports its newly shuffled rewards to the board; a resumed
                // round took its rewards from the board's copy.
                BoardGamePresentation.Get.Notify_TakeAChance_Began( this.m_lst_pRewards );
            }
        }

        public override bool
        ShouldCloseWhenWorldClicked()
        {
            // Taps outside the menu never close it. It closes only through the close button or
            // after every entry is claimed.
            return (false);
        }

        public override void Destroy()
        {
            // Removes any floating out-of-funds messages shown by OnClick_Purchase, which are
            // keyed by these ids.
            RALREVAN.TK2D.FloatingTextManager.Get.DestroyText(RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);
            RALREVAN.TK2D.FloatingTextManager.Get.DestroyText(RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey);

            // Several of these fields are set only in certain states and start as null, so any of
            // them may be null here.
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_Reward);
            RALREVAN.RALREVANEngine.SafeDestroy(ref m_pText_Reward_Count);

            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pButton_MenuFader);

            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pButton_Close);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_Close);

            RALREVAN.RALREVANEngine.SafeDestroy(ref m_pButtonWithCost);
            RALREVAN.RALREVANEngine.SafeDestroyAndClear(m_lst_pScratchables);

            base.Destroy();
        }

        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);

            // The state machine advances only while the menu is showing.
            if(this.Showing)
            {
                JSON_Menus.JSON_TakeAChance pTakeAChanceData = JSONData.Get.Menus.TakeAChance;

                // We use this to detect the first frame of the given state, in a way that works when the time we enter the state is set to 0.
                bool bFirstFrameInState = (m_fTimeInState == 0);
                m_fTimeInState += fDeltaTime;

                // Fades the chosen entry's scratch layer from alpha 1 to 0. With
                // Time_FadeOutScratchableArea at 0.5 and 0.2 s elapsed, normalized time is 0.4 and
                // alpha is 0.6. Clamp01 makes the value exactly 1 once time runs out, so the == 1
                // check fires.
                if(m_eState == State.FadingOutScratchableArea)
                {
                    float fTimeToComplete = pTakeAChanceData.Time_FadeOutScratchableArea;
                    float fNormalizedTime = UnityEngine.Mathf.Clamp01( m_fTimeInState / fTimeToComplete );
                    float fAlpha = 1.0f - fNormalizedTime;

                    m_lst_pScratchables[ m_iCurrentScratcherIndex ].SetScratchableAreaAlpha( fAlpha );

                    if(fNormalizedTime == 1)
                    {
                        this.SetState( Menu_TakeAChance.State.MovingRewardToCenter );
                    }
                }
                else if(m_eState == State.MovingRewardToCenter)
                {
                    // On the first frame, takes the reward visuals out of the entry and reparents
                    // the icon to the menu so it can move independently of the entry.
                    if(bFirstFrameInState)
                    {
                        m_lst_pScratchables[m_iCurrentScratcherIndex].RelinquishRewardVisuals( out m_pSprite_Reward, out m_pText_Reward_Count );
                        m_pSprite_Reward.transform.SetParent( this.PositionParent.transform );
                        m_pSprite_Reward.SetLocalDepth( (float)Dalvatia.Menu_TakeAChance.LocalSpriteDepth.RewardIcon );
                        m_pText_Reward_Count.SetLocalDepth( -2f );

                        m_vStartPos_Reward = m_pSprite_Reward.GetPositionXY();
                        m_fStartScale_Reward = m_pSprite_Reward.GetScaleX();

                        RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer(10);
                        {
                            // Creates the fader as a full-screen black button at alpha 0 with its
                            // collider off, so taps are ignored until the reward has arrived.
                            m_pButton_MenuFader = RALREVAN.TK2D.TK2DFactory.Get.CreateButton(null,
                                                                                    "WhiteSquare_MiddleCenter",
                                                                                    "WhiteSquare_MiddleCenter",
                                                                                    null,
                                                                                    null,
                                                                                    (int)LocalSpriteDepth.MenuFader,
                                                                                    null,
                                                                                    null,
                                                                                    null,
                                                                                    null,
                                                                                    OnClick_MenuFader,
                                                                                    this.PositionParent.transform,
                                                                                    true);
                            m_pButton_MenuFader.SetPositionXY( pTakeAChanceData.Pos_MenuFader.V2 );
                            m_pButton_MenuFader.SetScaleForSize( RALREVAN.TK2D.JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen.V2 );

                            m_pButton_MenuFader.SetColor( new UnityEngine.Color(0,0,0,0) );

                            m_pButton_MenuFader.DisableCollider();
                        }
                        RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
                    }

                    float fTimeToComplete = pTakeAChanceData.Time_MoveRewardToCenter;
                    float fNormalizedTime = UnityEngine.Mathf.Clamp01( m_fTimeInState / fTimeToComplete );

                    // The icon moves from its start toward start plus Offset_RewardCenter and
                    // scales toward EndScale_Reward. Over the same normalized time, the fader
                    // darkens from 0 to MaxAlpha_MenuFader.
                    UnityEngine.Vector2 vEndPos = m_vStartPos_Reward + pTakeAChanceData.Offset_RewardCenter.V2;
                    UnityEngine.Vector2 vCurrentPos = RALREVAN.Util.Math.GetInterpolatedVectorPosition(  m_vStartPos_Reward,
                                                                                                    vEndPos,
                                                                                                    fNormalizedTime,
                                                                                                    true );

                    float fEndScale = pTakeAChanceData.EndScale_Reward;
                    float fCurrentScale = RALREVAN.Util.Math.GetInterpolatedValue(m_fStartScale_Reward,
                                                                             fEndScale,
                                                                             fNormalizedTime,
                                                                             true );

                    m_pSprite_Reward.SetPositionXY( vCurrentPos );
                    m_pSprite_Reward.SetScaleXY( fCurrentScale );

                    float fAlpha = pTakeAChanceData.MaxAlpha_MenuFader * fNormalizedTime;
                    m_pButton_MenuFader.SetColor( new UnityEngine.Color(0,0,0,fAlpha) );

                    if(fNormalizedTime == 1)
                    {
                        this.SetState( Menu_TakeAChance.State.WaitingForRewardTap );
                    }
                }
                else if(m_eState == State.WaitingForRewardTap)
                {
                    // On the first frame, tells the board the reward was received and swaps the
                    // icon for a doober.
                    if(bFirstFrameInState)
                    {
                        BoardGamePresentation.Get.Notify_TakeAChance_ReceivedReward(m_iCurrentScratcherIndex);
                        // The spawn point is the icon's centered position plus the menu's own
                        // local position.
                        var pViewResourceDoobers = RALREVAN.TK2D.ResourceDooberManager.Get.CreateResourceDoobersAtScreenLocation(
                                                              m_vStartPos_Reward + pTakeAChanceData.Offset_RewardCenter.V2 + this.PositionParent.transform.GetLocalPositionXY(),
                                                              m_lst_pRewards[m_iCurrentScratcherIndex],
                                                              ResourceDooberContext.TakeAChanceReward );

                        // Only the first doober returned is tracked. It is scaled to
                        // EndScale_Reward to match the enlarged icon it replaces.
                        m_pDoober = pViewResourceDoobers[0];
                        m_pDoober.ParentObject.transform.SetScaleXY( pTakeAChanceData.EndScale_Reward );

                        // Tints the decal for each configured context; a null list leaves the
                        // decals unchanged.
                        if(pTakeAChanceData.DooberDecalColors != null)
                        {
                            for(int i = 0; i < pTakeAChanceData.DooberDecalColors.Count; i++)
                            {
                                m_pDoober.GetDecal( pTakeAChanceData.DooberDecalColors[i].Context ).SetColor( pTakeAChanceData.DooberDecalColors[i].Color.ToColor() );
                            }
                        }

                        RALREVAN.RALREVANEngine.SafeDestroy( ref m_pText_Reward_Count );
                        RALREVAN.TK2D.MTLTK2D.SafeDestroy( ref m_pSprite_Reward );

                        // From here the fader accepts a tap, and OnClick_MenuFader turns that tap
                        // into the next step.
                        m_pButton_MenuFader.EnableCollider();

                        // Recording the index here counts this entry as claimed when the menu
                        // later decides whether to close or offer another scratch.
                        m_set_iRewardsReceived.Add(m_iCurrentScratcherIndex);
                    }
                }
                else if(m_eState == State.WaitingForRewardDooberToFinish)
                {
                    // Waiting to be notififed, via Notify_DooberDestroyed, that the doober was finished.
                    if(m_pDoober == null)
                    {
                        this.SetState( Menu_TakeAChance.State.DelayAfterDoober );
                    }
                }
                else if(m_eState == State.DelayAfterDoober)
                {
                    // How long to wait after the doober finishes is left to the subclass.
                    bool bPostDooberDelayComplete = this.IsPostDooberDelayComplete();

                    if(bPostDooberDelayComplete)
                    {
                        this.SetState( Menu_TakeAChance.State.FadingOutMenuFader );
                    }
                }
                else if(m_eState == State.FadingOutMenuFader)
                {
                    // Fades the fader from MaxAlpha_MenuFader down to 0 over
                    // Time_FadeOutMenuFader.
                    float fTimeToComplete = JSONData.Get.Menus.TakeAChance.Time_FadeOutMenuFader;
                    float fNormalizedTime = UnityEngine.Mathf.Clamp01( m_fTimeInState / fTimeToComplete );

                    float fAlpha = JSONData.Get.Menus.TakeAChance.MaxAlpha_MenuFader * (1.0f - fNormalizedTime);
                    m_pButton_MenuFader.SetAlpha( fAlpha );

                    if(fNormalizedTime == 1)
                    {
                        RALREVAN.TK2D.MTLTK2D.SafeDestroy( ref m_pButton_MenuFader );

                        // While entries remain unclaimed, another scratch is offered. For example,
                        // with three entries, two claimed leads to the buttons, while three
                        // claimed closes the menu.
                        if(m_set_iRewardsReceived.Count < m_lst_pScratchables.Count)
                        {
                            this.SetState( Menu_TakeAChance.State.PresentCloseButtonAndPurchaseButton );
                        }
                        else
                        {
                            this.SetState( Menu_TakeAChance.State.ClosingMenu );
                            this.Close();
                        }
                    }
                }
                else if(m_eState == State.PresentCloseButtonAndPurchaseButton)
                {
                    // On the first frame, builds the close button and, if any entry is unclaimed,
                    // the purchase button and its label. Their colliders stay off until the
                    // scale-in ends.
                    if(bFirstFrameInState)
                    {
                        RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer(10);
                        {
                            // If a close asset is configured, the close button is a sprite button
                            // with an overlay that animates with it; otherwise it is a sliced
                            // "Close" button.
                            if(pTakeAChanceData.Asset_CloseButtonNormal != null)
                            {
                                m_pButton_Close = RALREVAN.TK2D.TK2DFactory.Get.CreateButton( null,
                                                                                 pTakeAChanceData.Asset_CloseButtonNormal,
                                                                                 pTakeAChanceData.Asset_CloseButtonPressed,
                                                                                 null,
                                                                                 null,
                                                                                 (int) LocalSpriteDepth.Button,
                                                                                 null,
                                                                                 null,
                                                                                 null,
                                                                                 null,
                                                                                 OnClick_CloseButton,
                                                                                 this.PositionParent.transform );
                                m_pButton_Close.SetPositionXY( pTakeAChanceData.Pos_CloseButton.V2 );
                                m_pSprite_Close = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite( null,
                                                                                 pTakeAChanceData.Asset_CloseOverlay,
                                                                                 -1f,
                                                                                 m_pButton_Close.transform );
                                m_pSprite_Close.SetPositionXY( pTakeAChanceData.Offset_CloseOverlay.V2 );
                                m_pSprite_Close.SetScaleForSize( pTakeAChanceData.Size_CloseOverlay.V2 );
                                m_pButton_Close.RegisterAnimation( "Default", m_pSprite_Close.transform, false, false );
                            }
                            else
                            {
                                m_pButton_Close = RALREVAN.TK2D.StandardWidgets.Get.CreateSlicedButton( "Close",
                                                                                                 (int)LocalSpriteDepth.Button,
                                                                                                 null,
                                                                                                 OnClick_CloseButton,
                                                                                                 this.PositionParent.transform,
                                                                                                 tk2dBaseSprite.Anchor.MiddleCenter,
                                                                                                 JSONData.Get.Menus.TakeAChance.Pos_CloseButton.V2,
                                                                                                 JSONData.Get.Menus.TakeAChance.Size_CloseButton.V2 );
                            }
                            m_pButton_Close.DisableCollider();

                            if(m_set_iRewardsReceived.Count < m_lst_pScratchables.Count)
                            {
                                // SCRATCH_NUMBER is the number of the scratch being bought; for
                                // example, it is 2 after the first claim.
                                var pCostReplacements = new Dictionary<string,object>(){{"SCRATCH_NUMBER", m_set_iRewardsReceived.Count + 1}};
                                m_pScratchAgainCost = RALREVAN.EconomyManager.Get.GetResourceCollection("DiceRoll_TakeAChance_ScratchAgain", pCostReplacements, true);

                                m_pButtonWithCost = new RALREVAN.TK2D.UIButtonWithCost(  this.PositionParent,
                                                                                    (int) LocalSpriteDepth.ButtonWithCost_Min,
                                                                                    JSONData.Get.Menus.TakeAChance.ButtonWithCostConfig,
                                                                                    m_pScratchAgainCost,
                                                                                    ResourceAssetContext.Icon_TakeAChance_AdditionalScratcherCost,
                                                                                    this.OnClick_Purchase,
                                                                                    Menu_TakeAChance.Get );
                                m_pButtonWithCost.DisableCollider();

                                this.SetText( TextType.ScratchAgain.ToString(),
                                              JSONData.Get.Menus.TakeAChance.TextConfig_ScratchAgain,
                                              JSONData.Get.Menus.TakeAChance.TextKey_ScratchAgain.LocalizeKey() );
                            }
                        }
                        RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
                    }

                    // Both buttons and the label scale by the curve's value at the normalized
                    // time, so the curve's shape drives how they pop in.
                    float fTimeToComplete = JSONData.Get.Menus.TakeAChance.Time_ScaleInButtons;
                    float fNormalizedTime = UnityEngine.Mathf.Clamp01( m_fTimeInState / fTimeToComplete );
                    float fCurveModifier = RALREVAN.InspectorTuning.Get.GetCurve(JSONData.Get.Menus.TakeAChance.Curve_ScaleInButtons).Evaluate( fNormalizedTime );

                    m_pButton_Close.SetScaleXY( fCurveModifier );
                    if(m_pButtonWithCost != null)
                    {
                        this.m_pButtonWithCost.SetScaleXY( fCurveModifier );
                        this.GetText(TextType.ScratchAgain.ToString()).SetScaleXY(fCurveModifier);
                    }

                    if(fNormalizedTime == 1)
                    {
                        m_pButton_Close.EnableCollider();
                        if(m_pButtonWithCost != null)
                        {
                            m_pButtonWithCost.EnableCollider();
                        }

                        // Set directly without resetting the timer. No Update branch handles
                        // WaitingForCloseOrPurchase, so the menu idles until a button callback
                        // runs.
                        this.m_eState = State.WaitingForCloseOrPurchase;
                    }
                }
                else if(m_eState == State.RemoveCloseButtonAndPurchaseButton)
                {
                    // Mirrors the scale-in, using its own duration and curve.
                    float fTimeToComplete = JSONData.Get.Menus.TakeAChance.Time_ScaleOutButtons;
                    float fNormalizedTime = UnityEngine.Mathf.Clamp01( m_fTimeInState / fTimeToComplete );
                    float fCurveModifier = RALREVAN.InspectorTuning.Get.GetCurve(JSONData.Get.Menus.TakeAChance.Curve_ScaleOutButtons).Evaluate( fNormalizedTime );

                    m_pButton_Close.SetScaleXY( fCurveModifier );
                    if(m_pButtonWithCost != null)
                    {
                        this.m_pButtonWithCost.SetScaleXY( fCurveModifier );
                        this.GetText(TextType.ScratchAgain.ToString()).SetScaleXY(fCurveModifier);
                    }

                    if(fNormalizedTime == 1)
                    {
                        RALREVAN.TK2D.MTLTK2D.SafeDestroy( ref m_pButton_Close );
                        RALREVAN.RALREVANEngine.SafeDestroy( ref m_pButtonWithCost );

                        this.ClearText(TextType.ScratchAgain.ToString());

                        // Only entries not yet claimed become scratchable again before the menu
                        // returns to waiting.
                        int iScratcherCount = m_lst_pScratchables.Count;
                        for(int i = 0; i < iScratcherCount; i++)
                        {
                            if(!m_set_iRewardsReceived.Contains(i))
                            {
                                m_lst_pScratchables[i].EnableScratching();
                            }
                        }

                        m_eState = State.WaitingForScratch;
                    }
                }
            }
        }
        public void
        Notify_DooberDestroyed( RALREVAN.TK2D.ResourceDoober pDoober )
        {
            // Only the tracked doober counts, so other doobers finishing elsewhere do not advance
            // the menu.
            if(m_pDoober == pDoober)
            {
                m_pDoober = null;
            }
        }

        public override void
        Notify_DeviceOrientationChanged()
        {
            base.Notify_DeviceOrientationChanged();

            if(this.Showing)
            {
                // Resizes and repositions the fader to cover the new full-screen size.
                if(m_pButton_MenuFader != null)
                {
                    m_pButton_MenuFader.SetPositionXY( JSONData.Get.Menus.TakeAChance.Pos_MenuFader.V2 );
                    m_pButton_MenuFader.SetScaleForSize( RALREVAN.TK2D.JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen.V2 );
                }

                // While waiting for the reward tap, recomputes the icon position (if the icon
                // still exists) and the doober's start point from the saved start position, using
                // the same sums as when they were first placed.
                if(m_eState == State.WaitingForRewardTap)
                {
                    if(m_pSprite_Reward != null)
                    {
                        m_pSprite_Reward.SetPositionXY(  m_vStartPos_Reward + JSONData.Get.Menus.TakeAChance.Offset_RewardCenter.V2 );
                    }

                    if(m_pDoober != null)
                    {
                        m_pDoober.SetFlyingLocation_Start( m_vStartPos_Reward + JSONData.Get.Menus.TakeAChance.Offset_RewardCenter.V2 + this.PositionParent.transform.GetLocalPositionXY() );
                    }
                }
            }
        }

        /// <summary>
        /// Called when the player cannot afford an extra scratch and in-app purchases are enabled;
        /// the subclass opens its store for the given cost.
        /// </summary>
        protected abstract
        void
        ShowResourceStore( RALREVAN.ResourceCollection pScratchAgainCost );

        /// <summary>
        /// Hook called after an extra scratch has been paid for; it does nothing by default.
        /// </summary>
        protected virtual
        void
        LogEvent_PurchasedExtraScratch( RALREVAN.ResourceCollection pCost )
        {
        }

        /// <summary>
        /// Polled every frame in DelayAfterDoober; returning true lets the fader start fading out.
        /// </summary>
        protected abstract
        bool
        IsPostDooberDelayComplete();

        /// <summary>
        /// Hook called when an entry is fully revealed; it does nothing by default.
        /// </summary>
        protected virtual
        void
        Notify_RewardAccepted()
        {
        }

        private void
        OnClick_CloseButton( tk2dUIItem pItem )
        {
            // Closes at once in whatever state the menu is in; the button exists only from
            // PresentCloseButtonAndPurchaseButton until its removal.
            this.Close();
        }

        private void
        OnClick_Purchase( tk2dUIItem pItem )
        {
            // A successful purchase notifies the board first, then spends the cost, starts scaling
            // the buttons out and calls the logging hook.
            if(RALREVAN.ResourceManager.Get.CanAffordTransaction(m_pScratchAgainCost))
            {
                BoardGamePresentation.Get.Notify_TakeAChance_AdditionalScratcherPurchased();

                RALREVAN.ResourceManager.Get.ApplyTransaction(m_pScratchAgainCost);
                this.SetState(State.RemoveCloseButtonAndPurchaseButton);
                this.LogEvent_PurchasedExtraScratch(m_pScratchAgainCost);
            }
            else
            {
                // Without enough funds, the store opens if in-app purchases are enabled. Otherwise
                // two floating messages appear over the purchase button, and the second names the
                // first resource code in the cost.
                if(RALREVAN.FeaturesManager.Get.IsFeatureEnabled("IAP"))
                {
                    this.ShowResourceStore(m_pScratchAgainCost);
                }
                else
                {
                    var pIAPBase = RALREVAN.JSONData.Get.IAP_Base;

                    RALREVAN.TK2D.FloatingTextPresentationManager.Get.PresentText( pIAPBase.IAPDisabled_FloatTextKey, 
                                                                              pIAPBase.IAPDisabled_NoResourceMessage.LocalizeKey(),
                                                                              pIAPBase.IAPDisabled_FloatTextKey,
                                                                              m_pButtonWithCost.ButtonObject.transform.gameObject,
                                                                              10);
                    RALREVAN.TK2D.FloatingTextPresentationManager.Get.PresentText( pIAPBase.IAPDisabled_ResourceDetail_FloatTextKey, 
                                                                              pIAPBase.IAPDisabled_ResourceDetailMessage.LocalizeKey(),
                                                                              pIAPBase.IAPDisabled_ResourceDetail_FloatTextKey,
                                                                              m_pButtonWithCost.ButtonObject.transform.gameObject,
                                                                              0,
                                                                              new List<string>(m_pScratchAgainCost.GetResourceCodes())[0]);
                }
            }
        }

        private void
        OnClick_MenuFader( tk2dUIItem pItem )
        {
            // Tapping the darkened screen hurries the doober and then waits for it to finish. The
            // collider is turned off so that a second tap is not handled.
            m_pDoober.ExpeditePostEjectSettleDelay();

            m_eState = State.WaitingForRewardDooberToFinish;

            m_pButton_MenuFader.DisableCollider();
        }

        private void
        OnScratcherDown( int iIndex )
        {
            // Remembers the touched entry and locks every other entry, so only one entry can be
            // scratched at a time.
            m_iCurrentScratcherIndex = iIndex;

            int iScratcherCount = m_lst_pScratchables.Count;
            for(int i = 0; i < iScratcherCount; i++)
            {
                if(i != m_iCurrentScratcherIndex)
                {
                    m_lst_pScratchables[i].DisableScratching();
                }
            }

            // Only the first touch of a cycle changes the state and notifies the board. Later
            // touches during Scratching only refresh the index and the locks.
            if(m_eState == State.WaitingForScratch)
            {
                this.SetState(State.Scratching);

                BoardGamePresentation.Get.Notify_TakeAChance_StartedScratch( m_iCurrentScratcherIndex );
            }
        }

        private void
        OnScratcherReveal( int iIndex )
        {
            // A full reveal locks that entry, starts the fade-out, calls the subclass hook and
            // plays the general reward sound.
            m_lst_pScratchables[iIndex].DisableScratching();

            this.SetState(State.FadingOutScratchableArea);

            this.Notify_RewardAccepted();

            RALREVAN.AudioManager.Get.PlayAudio(AudioClipContexts.Get.GeneralReward,
                                           1.0f,
                                           0);
        }

        private void
        SetState( State eState )
        {
            // Every timed state depends on this reset: a timer at 0 marks the first frame and
            // makes the normalized time start at 0.
            m_eState = eState;
            m_fTimeInState = 0;
        }

        private void
        DisableAllScratchers()
        {
            foreach(var pScratchable in m_lst_pScratchables)
            {
                pScratchable.DisableScratching();
            }
        }

        private void
        RestoreScratcherToCollectedState( int iScratcherIndex )
        {
            // Puts an entry into its claimed look without animation: the scratch layer is hidden,
            // the reward visuals are destroyed, and the index is counted as claimed. Create uses
            // this when rebuilding a resumed round.
            m_lst_pScratchables[iScratcherIndex].DisableScratching();

            m_lst_pScratchables[iScratcherIndex].SetScratchableAreaAlpha( 0f );

            tk2dSprite pSprite_Reward;
            RALREVAN.TK2D.RALREVANText pText_Reward_Count;
            m_lst_pScratchables[iScratcherIndex].RelinquishRewardVisuals( out pSprite_Reward, out pText_Reward_Count );

            RALREVAN.TK2D.MTLTK2D.SafeDestroy( ref pSprite_Reward );
            RALREVAN.RALREVANEngine.SafeDestroy( ref pText_Reward_Count );

            m_set_iRewardsReceived.Add( iScratcherIndex );
        }
    }
}
