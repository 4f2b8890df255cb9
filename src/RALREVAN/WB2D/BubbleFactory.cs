/*
 * Builds the 2D bubbles shown over buildings and people, and wraps each in a BubbleInfo that
 * carries an int bubble type, an optional reward collection and the view. Most creators look up
 * four anchor positions from named markers on the building: the marker and its ground or shadow
 * counterpart, each unflipped and flipped. They read layout and asset settings from JSONData,
 * build a BubbleView_2D or one of its subclasses, add background, tail and decal sprites, and then
 * call Update(0f) before returning. The upgrade, help-flag and help-received bubbles are hidden if
 * their building is selected; otherwise they start at zero scale and animate in.
 */
using UnityEngine;


using RALREVAN.TK2D;
using RALREVAN.Util;
using RALREVAN.WB;
using RALREVAN.WB2D;


namespace RALREVAN.WB2D
{
    /// <summary>
    /// This singleton class is responsible to creating and destroying bubbles. It usually just
    /// passes in key values and callbacks to the constructor of the bubble, but occasionally
    /// tracks references for special cases.
    /// 
    /// Note that bubbles are usually on a building, non-editable, stationary, etc. and don't
    /// have any references to anything. However, in cases where a bubble needs to be related
    /// with a building, it could be added to this class.
    /// </summary>
    public class BubbleFactory : RALREVAN.WB.BubbleFactory
    {
        #region static Get

        /// <summary>
        /// Set by the constructor and cleared by the finalizer only while it still refers to the
        /// finalized instance, so Get returns whichever instance was constructed last.
        /// </summary>
        private static BubbleFactory s_instance;

        /// <summary>
        /// Every construction overwrites the shared instance, so a second BubbleFactory replaces
        /// the first one as the one returned by Get.
        /// </summary>
        public BubbleFactory()
        {
            s_instance = this;
        }

        /// <summary>
        /// @warning maintenance required: ensure this is the last class in the order of creation
        /// </summary>
        public static BubbleFactory Get
        {
            // Returns null before any instance has been constructed, and after the finalizer of
            // the current instance has run.
            get { return s_instance; }
        }

        /// <summary>
        /// Runs only when the garbage collector reclaims the instance. The reference check keeps an
        /// older instance that is finalized late from clearing a newer one.
        /// </summary>
        ~BubbleFactory()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        #endregion

        /// <summary>
        /// Picks the icon from the reward: the last code, in GetResourceCodes order, that is not
        /// "xp" and has a positive count. With {wood:3, xp:5, stone:2}, wood is taken first and
        /// then replaced by stone. If no code qualifies, strResourceCode stays null and is passed
        /// to GetAsset as it is.
        /// </summary>
        public override RALREVAN.WB.BubbleInfo CreateBubble_ProductionGood(RALREVAN.WB.BuildingObject pBuildingObject, ResourceCollection pReward, int iLocationIndex)
        {
            string strResourceCode = null;

            // The loop has no break, so a later matching code always overrides an earlier one.
            foreach (string strCode in pReward.GetResourceCodes())
            {
                if (strCode != "xp" && pReward.GetResourceCount(strCode) > 0)
                {
                    strResourceCode = strCode;
                }
            }

            // One TryCollect_Bubble_ProductionGood delegate fills all three non-null callback
            // slots, so each of those interactions tries to collect the good.
            BubbleView_2D bubbleView = new BubbleView_2D(
                pBuildingObject.BaseView.GetParentObject(),
                pBuildingObject.Flipped,
                "ProductionGood",
                ResourceSpecManager.Get.GetAsset(strResourceCode, "Production Structure Bubble Icon"),
                JSONData.Get.Tuning_WB2D.BubbleViewBehaviors.ProductionGood,
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, "Production Good Bubble", false),
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, "Production Good Bubble On Ground", false),
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, "Production Good Bubble", true),
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, "Production Good Bubble On Ground", true),
                iLocationIndex,
                pBuildingObject.TryCollect_Bubble_ProductionGood,
                pBuildingObject.TryCollect_Bubble_ProductionGood,
                null, // No bubble overlay
                pBuildingObject.TryCollect_Bubble_ProductionGood,
                true, // inner
                false); // not iPad

            // "ProductionGood" is the same literal that BubbleViewManager compares its active
            // touch group against when a drag sweeps across buildings.
            bubbleView.Button.InputGroup = "ProductionGood";

            // Only the bubble in slot 0 gets a glow; bubbles for the same building at index 1 or
            // higher are plain.
            if (iLocationIndex == 0)
            {
                bubbleView.CreateGlow();
            }

            // A zero-time update sets the sprites in place before the view is first drawn.
            bubbleView.Update(0f);

            // This is the only creator that stores its reward collection in the BubbleInfo; every
            // other one passes null.
            RALREVAN.WB.BubbleInfo bubbleInfo = new RALREVAN.WB.BubbleInfo(
                (int)WB.BubbleType.ProductionGood,
                pReward,
                bubbleView);

            return bubbleInfo;
        }

        /// <summary>
        /// Unlike the production-good bubble, the slot is always 0, there is no glow and no reward
        /// is kept. The icon comes from the resource's "Building Generation Icon" asset and the
        /// markers are "Resource Indicator".
        /// </summary>
        public override RALREVAN.WB.BubbleInfo CreateBubble_PeriodicResourceGeneration(RALREVAN.WB.BuildingObject pBuildingObject, string strResourceCode)
        {
            BubbleView_2D bubbleView = new BubbleView_2D(
                pBuildingObject.BaseView.GetParentObject(),
                pBuildingObject.Flipped,
                "PeriodicResources",
                ResourceSpecManager.Get.GetAsset(strResourceCode, "Building Generation Icon"),
                JSONData.Get.Tuning_WB2D.BubbleViewBehaviors.PeriodicResourceCollection,
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, "Resource Indicator", false),
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, "Resource Indicator On Ground", false),
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, "Resource Indicator", true),
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, "Resource Indicator On Ground", true),
                0,
                pBuildingObject.TryCollect_Bubble_HarvestReady,
                pBuildingObject.TryCollect_Bubble_HarvestReady,
                null, // No bubble overlay
                pBuildingObject.TryCollect_Bubble_HarvestReady,
                true, // inner
                false); // not iPad

            bubbleView.Button.InputGroup = "PeriodicResources";
            bubbleView.Update(0f);

            RALREVAN.WB.BubbleInfo bubbleInfo = new RALREVAN.WB.BubbleInfo(
                (int)WB.BubbleType.PeriodicResourceCollection, null, bubbleView);

            return bubbleInfo;
        }

        /// <summary>
        /// pPerson.View must be a PersonView_2D. Otherwise the as-cast yields null and the
        /// GetParentObject call throws.
        /// </summary>
        public override RALREVAN.WB.BubbleInfo CreateBubble_InteractiveDecorationRequest(RALREVAN.WB.Person pPerson, string strDecal)
        {
            JSON_Tuning_WB2D._BubbleViewBehavior pButtonBehavior = JSONData.Get.Tuning_WB2D.BubbleViewBehaviors.InteractiveDecoration;

            // Create bubble, nothing special aesthetically, but it will need to be positioned over the head. Pass in
            // all null's/Vector2.zero's for asset and positions since this bubble will manually draw itself.
            BubbleView_2D bubbleView = new BubbleView_2D(
                (pPerson.View as PersonView_2D).GetParentObject(),
                false, // flipped
                "InteractiveDecoration",
                null, // asset
                pButtonBehavior,
                Vector2.zero, // build pos
                Vector2.zero, // ground height
                Vector2.zero, // build flipped pos
                Vector2.zero, // ground height flipped
                0, // location index
                null, null, // onMouseUp cancel!
                null, // overlay action
                pPerson.TriggerIteractiveDecoration,
                false, // inner,
                false); // iPad

            // Offset 0 of the decal behavior places the tail, and offset 1 places the decal
            // relative to the background. With tail (0,40) and background Pos (0,20), the
            // background sits at (0,60), and a decal offset of (5,0) puts the decal at (5,60).
            JSON_Tuning_WB2D._BubbleViewBehavior pDecalBehaviors = JSONData.Get.Tuning_WB2D.BubbleViewBehaviors.InteractiveDecorationDecal;
            // Borrows the upgrade bubble's background and tail sprite settings, so any change to
            // UpgradeBubbleConfig also changes this bubble.
            JSON_Tuning_WB2D.JSON_UpgradeBubbleConfig upgradeBubbleConfig = JSONData.Get.Tuning_WB2D.UpgradeBubbleConfig;

            tk2dBaseSprite.Anchor anchor = upgradeBubbleConfig.SpriteConfig_Background.Anchor;
            Vector2 tailPos = pDecalBehaviors.GetOffset(0);
            Vector2 backgroundPos = upgradeBubbleConfig.SpriteConfig_Background.Pos.V2 + tailPos;
            Vector2 backgroundSize = upgradeBubbleConfig.SpriteConfig_Background.Size.V2;

            // The background size comes straight from config, and its anchor is applied at
            // backgroundPos, the tail-shifted position.
            bubbleView.CreateBackground(upgradeBubbleConfig.SpriteConfig_Background, anchor, backgroundSize, backgroundPos);

            // Need tail
            bubbleView.CreateDecal(upgradeBubbleConfig.SpriteConfig_BubbleTail.Asset, tailPos, Vector2.one, 1f);

            // The decal is drawn at depth -1f and the tail at 1f, the same pairing the upgrade and
            // help-flag bubbles use.
            bubbleView.CreateDecal(strDecal, pDecalBehaviors.GetOffset(1) + backgroundPos, pDecalBehaviors.GetScale(1), -1f);

            // Update 0 so that the elements are in place.
            bubbleView.Update(0f);

            RALREVAN.WB.BubbleInfo bubbleInfo = new RALREVAN.WB.BubbleInfo(
                (int)WB.BubbleType.InteractiveDecoration,
                null,
                bubbleView);

            return bubbleInfo;
        }

        /// <summary>
        /// Has no background or tail: strAsset is the bubble's own asset. Offset 0 of the
        /// reward-ready behavior serves as both the unflipped and flipped position, and the ground
        /// positions are zero. It reports the same InteractiveDecoration type as the request
        /// bubble.
        /// </summary>
        public override RALREVAN.WB.BubbleInfo CreateBubble_InteractiveDecorationReward(RALREVAN.WB.Person pPerson, string strAsset)
        {
            JSON_Tuning_WB2D._BubbleViewBehavior pButtonBehavior = JSONData.Get.Tuning_WB2D.BubbleViewBehaviors.InteractiveDecorationRewardReady;

            // This needs to not have a tail
            BubbleView_2D bubbleView = new BubbleView_2D(
                (pPerson.View as PersonView_2D).GetParentObject(),
                false, // flipped
                "InteractiveDecoration",
                strAsset,
                pButtonBehavior,
                pButtonBehavior.GetOffset(0),
                Vector2.zero,
                pButtonBehavior.GetOffset(0),
                Vector2.zero,
                0, // location index
                null, null, // onMouseUp cancel!
                null, // overlay action
                pPerson.TriggerIteractiveDecoration,
                false, // inner,
                false); // iPad

            bubbleView.Update(0f);

            RALREVAN.WB.BubbleInfo bubbleInfo = new RALREVAN.WB.BubbleInfo(
                (int)WB.BubbleType.InteractiveDecoration,
                null,
                bubbleView);

            return bubbleInfo;
        }

        /// <summary>
        /// The tail position comes from the tail sprite's own Pos, whereas the interactive
        /// decoration request takes it from a behavior offset. The background is then shifted by
        /// that tail position.
        /// </summary>
        public override RALREVAN.WB.BubbleInfo CreateBubble_BuildingUpgrade(RALREVAN.WB.BuildingObject pBuildingObject, bool bShowingResources)
        {
            JSON_Tuning_WB2D.JSON_UpgradeBubbleConfig pUpgradeBubbleConfig = JSONData.Get.Tuning_WB2D.UpgradeBubbleConfig;

            BubbleView_2D_BuildingUpgradeBubble bubbleView = new BubbleView_2D_BuildingUpgradeBubble(
                pBuildingObject,
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, "Upgrade Ready", false),
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, "Upgrade Ready On Ground", false),
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, "Upgrade Ready", true),
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, "Upgrade Ready On Ground", true));

            // Background
            tk2dBaseSprite.Anchor eAnchor = pUpgradeBubbleConfig.SpriteConfig_Background.Anchor;
            Vector2 vTailPos = pUpgradeBubbleConfig.SpriteConfig_BubbleTail.Pos.V2;
            Vector2 vBackgroundPos = pUpgradeBubbleConfig.SpriteConfig_Background.Pos.V2 + vTailPos;
            Vector2 vBackgroundSize = pUpgradeBubbleConfig.SpriteConfig_Background.Size.V2;

            bubbleView.CreateBackground(pUpgradeBubbleConfig.SpriteConfig_Background,
                eAnchor,
                vBackgroundSize,
                vBackgroundPos);

            // Tail
            bubbleView.CreateDecal(pUpgradeBubbleConfig.SpriteConfig_BubbleTail.Asset, vTailPos, Vector2.one, 1f);

            // Resource image(s) and checkmark(s)
            JSON_Tuning_WB2D.JSON_UpgradeBubbleConfig.JSON_SlotOffset[][] pOffsets = pUpgradeBubbleConfig.ResourceSlotOffsets;
            // Shows either one icon and checkmark per required resource or a single clock, never
            // both.
            if (bShowingResources)
            {
                ResourceCollection pResourceCollection = pBuildingObject.GetResourceRequirementForUpgrade();
                // The number of distinct resource codes selects the slot layout to use.
                var nResourceCount = pResourceCollection.GetResourceCodes().Count;
                // Row nResourceCount - 1 holds the layout for that many resources: three codes use
                // pOffsets[2] and its entries 0 to 2. An empty requirement gives index -1 and
                // throws, so ResourceSlotOffsets needs a row for every count that can occur, and
                // each row needs that many entries.
                JSON_Tuning_WB2D.JSON_UpgradeBubbleConfig.JSON_SlotOffset[] pSlotOffsets = pOffsets[nResourceCount - 1];
                int nIndex = 0;
                foreach (var strCode in pResourceCollection.GetResourceCodes())
                {
                    // A null code gets the shared white-square placeholder; any other code uses
                    // its "Upgrade Bubble Icon" asset.
                    string strAsset = strCode == null ? RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_BlackBorder_MiddleCenter :
                        ResourceSpecManager.Get.GetAsset(strCode, "Upgrade Bubble Icon");
                    var pSlotOffset = pSlotOffsets[nIndex];

                    // Slot offsets are relative to the background, so vBackgroundPos is added to
                    // them, and each icon is sized by its slot's ResourceSize.
                    bubbleView.CreateDecal(strAsset, pSlotOffset.ResourceOffset.V2 + vBackgroundPos, pSlotOffset.ResourceSize.V2, -1f);

                    // Add a checkmark to the scene as well -- hide it for now
                    tk2dSprite pToggleSprite = bubbleView.AddCheckmarkSprite(pSlotOffset.CheckOffset.V2 + vBackgroundPos);
                    // Only the x component of the slot's resource size is passed when scaling the
                    // checkmark.
                    pToggleSprite.SetScaleXY(pSlotOffset.ResourceSize.V2.x);

                    // nIndex advances in step with the enumeration of GetResourceCodes, so the
                    // slot order follows that enumeration order.
                    ++nIndex;
                }
            }
            // Or use clock as requirement
            else
            {
                // The clock shows at the timer sprite's Pos, offset by the background position, at
                // unit scale.
                JSON_AssetMap_TK2D.JSON_SpriteConfig pClockSprite = pUpgradeBubbleConfig.SpriteConfig_Timer;
                string strClockAsset = pClockSprite.Asset;

                bubbleView.CreateDecal(strClockAsset, pClockSprite.Pos.V2 + vBackgroundPos, Vector2.one, -1f);
            }

            // This gets the elements in place to be shown.
            bubbleView.Update(0f);

            // This gets them scaled so that they're ready
            if (pBuildingObject.IsSelected)
            {
                // A bubble on a selected building is created hidden and is not animated in.
                bubbleView.RootObject.Hide();
            }
            else
            {
                // The scale is zeroed before ShowBubbleWithAnimation is called, so the bubble
                // enters from nothing rather than at full size.
                bubbleView.RootObject.transform.SetScaleXY(Vector2.zero);
                bubbleView.ShowBubbleWithAnimation();
            }

            RALREVAN.WB.BubbleInfo bubbleInfo = new RALREVAN.WB.BubbleInfo(
                (int)WB.BubbleType.BuildingUpgrade,
                null,
                bubbleView);

            return bubbleInfo;
        }

        /// <summary>
        /// Built like the upgrade bubble, except that it uses a single decal from
        /// HelpNeededBubbleConfig and chooses its markers by construction state.
        /// </summary>
        public override RALREVAN.WB.BubbleInfo CreateBubble_HelpFlag(RALREVAN.WB.BuildingObject pBuildingObject)
        {
            JSON_Tuning_WB2D.JSON_HelpNeededBubbleConfig pTemplate = JSONData.Get.Tuning_WB2D.HelpNeededBubbleConfig;

            string strMarkerName;
            string strShadowMarkerName;
            // A building that is constructing, or waiting for its construction to complete, uses
            // the "(Constructing)" marker pair; any other building uses the plain pair.
            if (pBuildingObject.IsConstructing() || pBuildingObject.IsWaitingForConstructionCompletion())
            {
                strMarkerName = "Help Needed (Constructing)";
                strShadowMarkerName = "Help Needed Shadow (Constructing)";
            }
            else
            {
                strMarkerName = "Help Needed";
                strShadowMarkerName = "Help Needed Shadow";
            }
            BubbleView_2D_HelpNeeded bubbleView = new BubbleView_2D_HelpNeeded(
                pBuildingObject,
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, strMarkerName, false),
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, strShadowMarkerName, false),
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, strMarkerName, true),
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, strShadowMarkerName, true));

            // Background
            var eAnchor = pTemplate.SpriteConfig_Background.Anchor;
            Vector2 vTailPos = pTemplate.SpriteConfig_BubbleTail.Pos.V2;
            Vector2 vBackgroundPos = pTemplate.SpriteConfig_Background.Pos.V2 + vTailPos;
            Vector2 vBackgroundSize = pTemplate.SpriteConfig_Background.Size.V2;

            bubbleView.CreateBackground(pTemplate.SpriteConfig_Background,
                eAnchor,
                vBackgroundSize,
                vBackgroundPos);

            // Tail
            bubbleView.CreateDecal(pTemplate.SpriteConfig_BubbleTail.Asset, vTailPos, Vector2.one, 1f);

            // Exclamation point
            JSON_AssetMap_TK2D.JSON_SpriteConfig pCheckMarkSprite = pTemplate.SpriteConfig_HelpNeeded;
            string strCheckMarkAsset = pCheckMarkSprite.Asset;

            // The SpriteConfig_HelpNeeded asset is placed relative to the background at unit
            // scale, in front of the tail like the other decals.
            bubbleView.CreateDecal(strCheckMarkAsset, pCheckMarkSprite.Pos.V2 + vBackgroundPos, Vector2.one, -1f);

            // This gets the elements in place to be guaranteed to be shown.
            bubbleView.Update(0f);

            if (pBuildingObject.IsSelected)
            {
                bubbleView.RootObject.Hide();
            }
            else
            {
                bubbleView.RootObject.transform.SetScaleXY(Vector2.zero);
                bubbleView.ShowBubbleWithAnimation();
            }

            // The type is always BuildingHelpFlag, even when the building is not constructing.
            RALREVAN.WB.BubbleInfo bubbleInfo = new RALREVAN.WB.BubbleInfo(
                (int)WB.BubbleType.BuildingHelpFlag,
                null,
                bubbleView);

            return bubbleInfo;
        }


        /// <summary>
        /// Unlike the help flag, the markers depend on the eBubbleType passed in rather than on the
        /// building's state. Any type other than BuildingHelpReceived_Construction uses the plain
        /// "Help Received" markers.
        /// </summary>
        public override RALREVAN.WB.BubbleInfo CreateBubble_HelpReceived(RALREVAN.WB.BuildingObject pBuildingObject, WB.BubbleType eBubbleType)
        {
            JSON_Tuning_WB2D.JSON_HelpReceivedBubbleConfig pTemplate = JSONData.Get.Tuning_WB2D.HelpReceivedBubbleConfig;

            string strMarkerName;
            string strShadowMarkerName;
            if (eBubbleType == WB.BubbleType.BuildingHelpReceived_Construction)
            {
                strMarkerName = "Help Received (Constructing)";
                strShadowMarkerName = "Help Received Shadow (Constructing)";
            }
            else
            {
                strMarkerName = "Help Received";
                strShadowMarkerName = "Help Received Shadow";
            }

            BubbleView_2D_HelpReceived bubbleView = new BubbleView_2D_HelpReceived(
                pBuildingObject,
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, strMarkerName, false),
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, strShadowMarkerName, false),
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, strMarkerName, true),
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, strShadowMarkerName, true),
                pBuildingObject.TryCollect_Bubble_HelpReceived);

            // Uses the background's own config, with no tail and no background offset.
            bubbleView.CreateBackground(pTemplate.SpriteConfig_Background);

            // No tail creation.
            bubbleView.CreateDecalWithSize(pTemplate.SpriteConfig_ThankYouNote.Asset,
                pTemplate.SpriteConfig_ThankYouNote.Pos.V2, pTemplate.SpriteConfig_ThankYouNote.Size.V2, -0.3f);
            // The decal positions here are the raw config values, not shifted by a background
            // position. The depths -0.3, -0.2 and -0.1 order the note, the profile picture and
            // then its border.
            bubbleView.CreateDecalWithSize(pTemplate.SpriteConfig_ProfilePic.Asset,
                pTemplate.SpriteConfig_ProfilePic.Pos.V2, pTemplate.SpriteConfig_ProfilePic.Size.V2, -0.2f);

            bubbleView.CreateDecalWithSize(pTemplate.SpriteConfig_ProfileBorder.Asset,
                pTemplate.SpriteConfig_ProfileBorder.Pos.V2, pTemplate.SpriteConfig_ProfileBorder.Size.V2, -0.1f);

            bubbleView.Update(0f);

            if (pBuildingObject.IsSelected)
            {
                bubbleView.RootObject.Hide();
            }
            else
            {
                bubbleView.RootObject.transform.SetScaleXY(Vector2.zero);
                bubbleView.ShowBubbleWithAnimation();
            }

            // The caller's eBubbleType is stored as given, so the construction and plain variants
            // stay distinct.
            RALREVAN.WB.BubbleInfo bubbleInfo = new RALREVAN.WB.BubbleInfo(
                (int)eBubbleType,
                null,
                bubbleView);

            return bubbleInfo;
        }

        // Virtual functions to be overridden in case there are more generic bouncing bubbles in other games...
        protected virtual string GetMarkerForBubbleType_GenericBouncing(int iBubbleType)
        {
            // The landmark type has a marker; any other type returns null and gets a null marker
            // key.
            switch (iBubbleType)
            {
                // For every other type the marker key is null, and that null is passed on to
                // GetBasePositionFromMarkerKey.
                case (int)WB.BubbleType.LandmarkRestorable: return "Landmark Restorable";
            }

            return null;
        }

        protected virtual string GetStringForBubbleType_GenericBouncing(int iBubbleType)
        {
            // The enum member name becomes the key into GenericBouncingBubbleConfigs, so each type
            // used here needs a config entry under that exact name. An int with no named member
            // turns into its digits.
            return ((WB.BubbleType)iBubbleType).ToString();
        }

        public override RALREVAN.WB.BubbleInfo CreateBubble_GenericBouncing(int iBubbleType, RALREVAN.WB.BuildingObject pBuildingObject, RALREVAN.WB.BubbleView.del_Action onClick)
        {
            string strBubbleType = GetStringForBubbleType_GenericBouncing(iBubbleType);
            string strMarker = GetMarkerForBubbleType_GenericBouncing(iBubbleType);

            // Supplies the background asset, the icon, and the curve and period settings for the
            // bounce.
            RALREVAN.WB.JSON_AssetMap_WB.JSON_GenericBouncingBubbleConfig pGenericBouncingBubbleConfig =
                JSONData.Get.AssetMap_WB.GenericBouncingBubbleConfigs[strBubbleType];

            JSON_Tuning_WB2D._BubbleViewBehavior pBubbleViewBehavior;
            pBubbleViewBehavior = JSONData.Get.Tuning_WB2D.BubbleViewBehaviors.GenericBouncing;

            // The same marker is used for both the base and the ground positions. onClick goes in
            // the slot that the other building bubbles fill with their collect callback.
            BubbleView_2D bubbleView = new BubbleView_2D(
                pBuildingObject.BaseView.GetParentObject(),
                pBuildingObject.Flipped,
                "BuildingState",
                pGenericBouncingBubbleConfig.Asset_Background,
                pBubbleViewBehavior,
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, strMarker, false),
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, strMarker, false),
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, strMarker, true),
                RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuildingObject, strMarker, true),
                0,
                null,
                null,
                null,
                onClick, // out
                false, // but not inner
                false); // ipad

            // Unlike the other decals, this one takes CurveX, CurveY and Period from config, so
            // the icon's motion is driven by data.
            bubbleView.CreateDecal(pGenericBouncingBubbleConfig.Asset_Icon,
                pGenericBouncingBubbleConfig.Pos_ScaleAnchor.V2,
                new Vector2(1f, 1f),
                pGenericBouncingBubbleConfig.CurveX,
                pGenericBouncingBubbleConfig.CurveY,
                pGenericBouncingBubbleConfig.Period,
                -1f);

            bubbleView.Update(0f);

            // The raw iBubbleType is stored, so overrides can add types beyond those named in the
            // switch.
            RALREVAN.WB.BubbleInfo bubbleInfo = new RALREVAN.WB.BubbleInfo(
                iBubbleType,
                null,
                bubbleView);

            return bubbleInfo;
        }
    } // end BubbleFactory
} // end namespace
