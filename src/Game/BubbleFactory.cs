/*
 * Builds the game's bubble views (ship help flags, down-arrow indicators, coin award, party and
 * speech bubbles) on top of the base RALREVAN.WB2D factory, and changes its marker and label
 * lookups for bouncing bubbles. Each Create method reads its asset and behavior from JSONData and
 * parents a view to the owner's scene object. It then calls Update(0) once so the view is laid out
 * before it is shown, and wraps the view in a BubbleInfo tagged with an int bubble type. The
 * coin-style bubbles also attach a looping tk2d animator to the button's normal sprite. The most
 * recently constructed instance is reachable through the static Get property.
 */
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.WB2D;

using UnityEngine;

namespace Game
{
    /// <summary>
    /// Custom BubbleFactory for the game.
    /// </summary>
    public class BubbleFactory : RALREVAN.WB2D.BubbleFactory
    {
        /// <summary>
        /// Holds the last constructed factory; the constructor sets it and the finalizer clears it.
        /// </summary>
        private static BubbleFactory s_instance;

        /// <summary>
        /// Constructor.
        /// </summary>
        public BubbleFactory() : base()
        {
            // Each new instance replaces the previous one, so Get returns whichever was built
            // last.
            s_instance = this;
        }

        /// <summary>
        /// Static constructor.
        /// </summary>
        static BubbleFactory() { }

        /// <summary>
        /// Returns a reference to the singleton instance of this class.
        /// </summary>
        public static BubbleFactory Get
        {
            get
            {
                // Null until the first instance is constructed.
                return s_instance;
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~BubbleFactory()
        {
            // Clears the static reference only while it still points at this object, so a newer
            // instance registered later is left in place.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        
        /// <summary>
        /// The asset path comes from the ship view's screen positions, and every position argument
        /// is zero, so the flag sits at its parent's origin with no flip and no collect callback.
        /// </summary>
        public BubbleInfo CreateBubble_Ship_HelpFlag( Ship pShip )
        {
            string strAssetFile = JSONData.Get.ScreenPositions_Game.ShipView.Asset_HelpFlag;
            JSON_Tuning_WB2D._BubbleViewBehavior kBehavior = JSONData.Get.Tuning_Game.BubbleViewBehaviors.Ship_HelpFlag;

            BubbleView_2D pView = new BubbleView_2D(
                pShip.View.ParentObject,
                false,
                "Ship_HelpFlag",
                strAssetFile,
                kBehavior,
                Vector2.zero,
                Vector2.zero,
                Vector2.zero,
                Vector2.zero,
                0
            );

            pView.Update( 0.0f );

            // The BubbleInfo carries no resource collection; only the award bubble passes a
            // reward.
            return new BubbleInfo( (int) BubbleType.Ship_HelpFlag, null, pView );
        }

        /// <summary>
        /// A display-only down arrow over a building; unlike the award and party bubbles, it gets
        /// no collect callback.
        /// </summary>
        public BubbleInfo CreateBubble_Indicator( BuildingObject_Game pBuildingObject )
        {
            string strAssetFile = JSONData.Get.AssetMap_Game.Bubble_DownArrow;
            JSON_Tuning_WB2D._BubbleViewBehavior kBehavior = JSONData.Get.Tuning_Game.BubbleViewBehaviors.Building_DownArrow;

            // Marker keys looked up on the building; the ground key feeds the second and fourth
            // positions.
            string strMarkerKey = "Down Arrow";
            string strGroundMarkerKey = "Down Arrow On Ground";

            // The 132-pixel lift is scaled by a quarter of the world scale factor's x, so x = 2
            // gives (0, 66); the lift is added to all four marker positions.
            Vector2 vViewOffset = new Vector2( 0.0f, 132f ) * ( JSONData.Get.ScreenPositions_WB.WorldScaleFactor.V2.x / 4f );

            // The four positions pair the arrow marker with its ground marker, once with false and
            // once with true as the last argument of GetBasePositionFromMarkerKey; the building's
            // Flipped flag is passed through.
            BubbleView_2D pView = new BubbleView_2D(
                pBuildingObject.BaseView.GetParentObject(),
                pBuildingObject.Flipped,
                "Building_DownArrow",
                strAssetFile,
                kBehavior,
                GameUtility.GetBasePositionFromMarkerKey( pBuildingObject, strMarkerKey, false ) + vViewOffset,
                GameUtility.GetBasePositionFromMarkerKey( pBuildingObject, strGroundMarkerKey, false ) + vViewOffset,
                GameUtility.GetBasePositionFromMarkerKey( pBuildingObject, strMarkerKey, true ) + vViewOffset,
                GameUtility.GetBasePositionFromMarkerKey( pBuildingObject, strGroundMarkerKey, true ) + vViewOffset,
                0
            );

            // With the collider off, taps don't land on the arrow.
            pView.Button.DisableCollider();
            pView.Update( 0.0f );

            return new BubbleInfo( (int) BubbleType.Building_DownArrow, null, pView );
        }

        /// <summary>
        /// In this overload the arrow hangs at a fixed offset from the person view's parent instead
        /// of at marker positions.
        /// </summary>
        public BubbleInfo CreateBubble_Indicator( Person_Game pPerson )
        {
            string strAssetFile = JSONData.Get.AssetMap_Game.Bubble_DownArrow;
            JSON_Tuning_WB2D._BubbleViewBehavior kBehavior = JSONData.Get.Tuning_Game.BubbleViewBehaviors.Person_DownArrow;

            // Uses the same scaling as the building arrow but with a 12-pixel lift, so a world
            // scale x of 4 gives (0, 12); the offset fills the first and third positions while the
            // ground positions stay zero.
            Vector2 vViewOffset = new Vector2( 0.0f, 12f ) * ( JSONData.Get.ScreenPositions_WB.WorldScaleFactor.V2.x / 4f );

            // pPerson.View must be a PersonView_2D; otherwise the as cast yields null and the
            // GetParentObject call throws.
            BubbleView_2D pView = new BubbleView_2D(
                ( pPerson.View as PersonView_2D ).GetParentObject(),
                false,
                "Person_DownArrow",
                strAssetFile,
                kBehavior,
                vViewOffset,
                Vector2.zero,
                vViewOffset,
                Vector2.zero,
                0
            );

            pView.Button.DisableCollider();
            pView.Update( 0.0f );

            return new BubbleInfo( (int) BubbleType.Person_DownArrow, null, pView );
        }

        /// <summary>
        /// The static image is the first coin idle frame, a tap calls the person's
        /// TryCollect_StarterPerson_Award, and the reward collection rides along in the BubbleInfo.
        /// </summary>
        public BubbleInfo CreateBubble_StarterPerson_Award( Person_Game pPerson, ResourceCollection pReward )
        {
            JSON_Tuning_WB2D._BubbleViewBehavior kBehavior = JSONData.Get.Tuning_Game.BubbleViewBehaviors.StarterPerson_Award;

            // The array must hold at least one frame, because index 0 becomes the view's initial
            // asset.
            string[] astrFileNameFrames_IdleAnimation = JSONData.Get.AssetMap_Game.CoinHarvest_IdleAnimations;

            BubbleView_2D pView = new BubbleView_2D(
                ( pPerson.View as PersonView_2D ).GetParentObject(),
                false,
                "StarterPerson_Award",
                astrFileNameFrames_IdleAnimation[0],
                kBehavior,
                Vector2.zero,
                Vector2.zero,
                Vector2.zero,
                Vector2.zero,
                0,
                null,
                null,
                null,
                pPerson.TryCollect_StarterPerson_Award
            );

            pView.Update( 0.0f );

            tk2dBaseSprite pBaseSprite = pView.Button.Normal.GetComponent<tk2dBaseSprite>();
            // The animator must exist before GetAnimator() is used below to play the clip.
            TK2DFactory.Get.CreateAnimatorForSprite( pBaseSprite );

            // Builds a looping clip from every idle frame; the frame rate is set right after Play.
            tk2dSpriteAnimationClip pAnimationClip =
                TK2DFactory.Get.CreateAnimationClip( null, astrFileNameFrames_IdleAnimation, tk2dSpriteAnimationClip.WrapMode.Loop );

            pBaseSprite.GetAnimator().Play( pAnimationClip );
            pBaseSprite.GetAnimator().ClipFps = JSONData.Get.AssetMap_Game.CoinHarvest_CoinHarvest_IdleAnimationFPS;

            return new BubbleInfo( (int) BubbleType.StarterPerson_Award, pReward, pView );
        }

        /// <summary>
        /// Keeps the base bubble and its BubbleInfo unchanged, but swaps the button's still image
        /// for the same looping coin idle animation the award bubble uses.
        /// </summary>
        public override BubbleInfo CreateBubble_PeriodicResourceGeneration( BuildingObject pBuildingObject, string strResourceCode )
        {
            BubbleInfo pInfo = base.CreateBubble_PeriodicResourceGeneration( pBuildingObject, strResourceCode );

            string[] astrFileNameFrames_IdleAnimation = JSONData.Get.AssetMap_Game.CoinHarvest_IdleAnimations;

            // Expects the base factory to have built a BubbleView_2D; with any other view type the
            // cast yields null and the next line throws.
            BubbleView_2D pView = pInfo.BubbleView as BubbleView_2D;
            tk2dBaseSprite pBaseSprite = pView.Button.Normal.GetComponent<tk2dBaseSprite>();
            TK2DFactory.Get.CreateAnimatorForSprite( pBaseSprite );

            tk2dSpriteAnimationClip pAnimationClip =
                TK2DFactory.Get.CreateAnimationClip( null, astrFileNameFrames_IdleAnimation, tk2dSpriteAnimationClip.WrapMode.Loop );

            pBaseSprite.GetAnimator().Play( pAnimationClip );
            pBaseSprite.GetAnimator().ClipFps = JSONData.Get.AssetMap_Game.CoinHarvest_CoinHarvest_IdleAnimationFPS;

            return pInfo;
        }
        
        /// <summary>
        /// Places the icon at the building's "Party Icon" markers and passes
        /// TryCollect_Bubble_PartyIcon into every callback slot that isn't null; the trailing true
        /// goes straight to the view.
        /// </summary>
        public BubbleInfo CreateBubble_PartyIcon( BuildingObject_Game pBuildingObject )
        {
            string strAssetFile = JSONData.Get.AssetMap_Game.Bubble_PartyIcon;
            JSON_Tuning_WB2D._BubbleViewBehavior kBehavior = JSONData.Get.Tuning_Game.BubbleViewBehaviors.PartyIcon;

            BubbleView_2D pView = new BubbleView_2D(
                pBuildingObject.BaseView.GetParentObject(),
                pBuildingObject.Flipped,
                "PartyIcon",
                strAssetFile,
                kBehavior,
                GameUtility.GetBasePositionFromMarkerKey( pBuildingObject, "Party Icon", false ),
                GameUtility.GetBasePositionFromMarkerKey( pBuildingObject, "Party Icon Ground", false ),
                GameUtility.GetBasePositionFromMarkerKey( pBuildingObject, "Party Icon", true ),
                GameUtility.GetBasePositionFromMarkerKey( pBuildingObject, "Party Icon Ground", true ),
                0,
                pBuildingObject.TryCollect_Bubble_PartyIcon,
                pBuildingObject.TryCollect_Bubble_PartyIcon,
                null,
                pBuildingObject.TryCollect_Bubble_PartyIcon,
                true
            );

            pView.Update( 0.0f );

            return new BubbleInfo( (int) BubbleType.PartyIcon, null, pView );
        }

        /// <summary>
        /// Uses the same layout as the party icon, but with the "Party Favor" markers, asset and
        /// behavior, and TryCollect_Bubble_PartyFavor as the callback.
        /// </summary>
        public BubbleInfo CreateBubble_PartyFavorIcon( BuildingObject_Game pBuildingObject )
        {
            string strAssetFile = JSONData.Get.AssetMap_Game.Bubble_PartyFavorIcon;
            JSON_Tuning_WB2D._BubbleViewBehavior kBehavior = JSONData.Get.Tuning_Game.BubbleViewBehaviors.PartyFavor;

            BubbleView_2D pView = new BubbleView_2D(
                pBuildingObject.BaseView.GetParentObject(),
                pBuildingObject.Flipped,
                "PartyFavor",
                strAssetFile,
                kBehavior,
                GameUtility.GetBasePositionFromMarkerKey( pBuildingObject, "Party Favor", false ),
                GameUtility.GetBasePositionFromMarkerKey( pBuildingObject, "Party Favor Ground", false ),
                GameUtility.GetBasePositionFromMarkerKey( pBuildingObject, "Party Favor", true ),
                GameUtility.GetBasePositionFromMarkerKey( pBuildingObject, "Party Favor Ground", true ),
                0,
                pBuildingObject.TryCollect_Bubble_PartyFavor,
                pBuildingObject.TryCollect_Bubble_PartyFavor,
                null,
                pBuildingObject.TryCollect_Bubble_PartyFavor,
                true
             );

            pView.Update( 0.0f );

            return new BubbleInfo( (int) BubbleType.PartyFavor, null, pView );
        }

        /// <summary>
        /// A speech bubble over the person, laid out by the speech bubble config of strContext: the
        /// background is sized to the text plus the config's extra size, and bFlipped uses the
        /// flipped grid offset and anchor. rBoundingBox is the background's area on screen.
        /// </summary>
        public BubbleInfo CreateBubble_SpeechBubble( Person pPerson, string strContext, string strText, out Rect rBoundingBox, bool bFlipped = false )
        {
            // The indexer throws KeyNotFoundException when strContext has no speech bubble config.
            JSON_Tuning_WB2D.JSON_SpeechBubbleConfig pConfig = JSONData.Get.Tuning_WB2D.SpeechBubbleConfigs[strContext];
            float[] ary_fGridOffset = bFlipped ? pConfig.GridOffset_Flipped : pConfig.GridOffset;
            // Each grid offset array needs at least two entries, read as x then y.
            Vector2 vGridOffset = new Vector2( ary_fGridOffset[0], ary_fGridOffset[1] );

            BubbleView_SpeechBubble pView = new BubbleView_SpeechBubble( pPerson, vGridOffset );

            RALREVANText pText = pView.CreateText( pConfig.TextConfig, strText );
            // Text size plus the configured padding; a 120 by 30 text with extra size (20, 16)
            // gives a 140 by 46 background.
            Vector2 vSize_Background = new Vector2( pText.GetWidth(), pText.GetHeight() ) + pConfig.ExtraSize_Background.V2;
            tk2dBaseSprite.Anchor eAnchor = bFlipped ? pConfig.Anchor_Background_Flipped : pConfig.SpriteConfig_Background.Anchor;
            pView.CreateBackground( pConfig.SpriteConfig_Background, eAnchor, vSize_Background );

            // The arrow point is mirrored on x only when the bubble is flipped and the config
            // allows flipping the arrow.
            Vector2 vScale_ArrowPoint = new Vector2( ( bFlipped && pConfig.Flip_ArrowPoint ) ? -1.0f : 1.0f, 1.0f );
            pView.CreateDecal( pConfig.SpriteConfig_ArrowPoint.Asset, pConfig.SpriteConfig_ArrowPoint.Pos.V2, vScale_ArrowPoint );

            pView.Update( 0.0f );

            // The anchor names where the background's position sits on it, e.g. UpperLeft puts the
            // position on the top left corner.
            string strAnchor = eAnchor.ToString();
            // Left, Right, Lower and Upper map to 0 or 1, and anything else, such as Center or
            // Middle, maps to 0.5; LowerRight gives (1, 0) and MiddleCenter gives (0.5, 0.5).
            Vector2 vPivot = new Vector2( strAnchor.EndsWith( "Left" ) ? 0.0f : ( strAnchor.EndsWith( "Right" ) ? 1.0f : 0.5f ),
                                          strAnchor.StartsWith( "Lower" ) ? 0.0f : ( strAnchor.StartsWith( "Upper" ) ? 1.0f : 0.5f ) );
            // Takes the grid location the view was given (person plus offset), converts it to
            // screen space and shifts it by the background sprite's configured position.
            Vector2 vScreenPosition = WorldView.Get.GetScreenPositionFromGridLocation( pPerson.GridLocation + vGridOffset ) + pConfig.SpriteConfig_Background.Pos.V2;
            // Steps from the anchor point back to the rectangle's corner; position (300, 200),
            // size 140 by 46 and pivot (1, 0) give a rect whose corner is at (160, 200).
            rBoundingBox = new Rect( vScreenPosition.x - vPivot.x * vSize_Background.x, vScreenPosition.y - vPivot.y * vSize_Background.y, vSize_Background.x, vSize_Background.y );

            return new BubbleInfo( (int) RALREVAN.WB.BubbleType.SpeechBubble, null, pView );
        }

        /// <summary>
        /// LandmarkRestorable and RailroadTrainCollectible get a game-specific marker key, and the
        /// restored bank's AchievementCompleted bubble and the mailbox landmark's UnreadMessages sit
        /// at their landmark marker; every other type falls through to the base mapping.
        /// </summary>
        protected override string GetMarkerForBubbleType_GenericBouncing( int iBubbleType )
        {
            // All three of these types share the one landmark marker key.
            if ( iBubbleType == (int) RALREVAN.WB.BubbleType.LandmarkRestorable || iBubbleType == (int) RALREVAN.WB.BubbleType.AchievementCompleted || iBubbleType == (int) RALREVAN.WB.BubbleType.UnreadMessages )
            {
                return "Landmark Restorable";
            }
            if ( iBubbleType == (int) BubbleType.RailroadTrainCollectible )
            {
                return "Railroad Train Collectible";
            }

            return base.GetMarkerForBubbleType_GenericBouncing( iBubbleType );
        }

        /// <summary>
        /// Only LandmarkRestorable is special-cased, using its own enum name as the string; every
        /// other type goes to the base.
        /// </summary>
        protected override string GetStringForBubbleType_GenericBouncing( int iBubbleType )
        {
            if ( iBubbleType == (int) RALREVAN.WB.BubbleType.LandmarkRestorable )
            {
                return ((RALREVAN.WB.BubbleType) iBubbleType).ToString();
            }

            return base.GetStringForBubbleType_GenericBouncing( iBubbleType );
        }

    }
}
