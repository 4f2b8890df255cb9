/*
 * Declares the depth values for world-builder sprites, views and menus as abstract integer
 * properties, so a concrete subclass supplies every number and the rest of the game reads them
 * through the static Get. Most menus come as a pair made of a MinDepth and a TouchInterceptor
 * value, and a few groups instead give both a MinDepth and a MaxDepth. The base constructor
 * registers each new instance as the shared one, so the last subclass constructed wins. The
 * finalizer clears that registration only while it still points at itself.
 */
namespace RALREVAN.WB
{
    public abstract class SpriteDepths : RALREVAN.TK2D.SpriteDepths
    {
        /// <summary>
        /// Holds the instance registered by the constructor and stays null until a subclass is
        /// constructed.
        /// </summary>
        static private SpriteDepths s_instance;

        /// <summary>
        /// The tool context menu has three MinDepth values, one per mode, and no TouchInterceptor
        /// of its own.
        /// </summary>
        public abstract int Menu_ToolContextMenu_PlaceObject_MinDepth { get; }
        public abstract int Menu_ToolContextMenu_RestoreBuilding_MinDepth { get; }
        public abstract int Menu_ToolContextMenu_WorldEditor_MinDepth { get; }

        /// <summary>
        /// From here most menus pair a TouchInterceptor depth with a MinDepth; only the subclass
        /// decides how the two numbers relate.
        /// </summary>
        public abstract int Menu_HurryContextMenu_TouchInterceptor { get; }
        public abstract int Menu_HurryContextMenu_MinDepth { get; }

        public abstract int Menu_LandmarkContextMenu_TouchInterceptor { get; }
        public abstract int Menu_LandmarkContextMenu_MinDepth { get; }

        public abstract int Menu_ProductionContextMenu_TouchInterceptor { get; }
        public abstract int Menu_ProductionContextMenu_MinDepth { get; }

        public abstract int Menu_UpgradeContextMenu_TouchInterceptor { get; }
        public abstract int Menu_UpgradeContextMenu_MinDepth { get; }


        public abstract int Menu_Context_Clearable_MinDepth { get; }
        public abstract int Menu_Context_Clearable_TouchInterceptor { get; }
        public abstract int Menu_Context_InteractiveDecoration_MinDepth { get; }
        public abstract int Menu_Context_InteractiveDecoration_TouchInterceptor { get; }

        /// <summary>
        /// Given as a Min and a Max rather than a single value, as are the debug menu and floating
        /// text further down.
        /// </summary>
        public abstract int InGame_Bubble_MinDepth { get; }
        public abstract int InGame_Bubble_MaxDepth { get; }

        /// <summary>
        /// Single values with no Min or TouchInterceptor counterpart, unlike the menu pairs around
        /// them.
        /// </summary>
        public abstract int Menu_InGame_Buttons { get; }
        public abstract int Menu_InGame_Text { get; }

        public abstract int InventoryPopupIndicator_MinDepth { get; }

        public abstract int InGame_WorldObjectTimerBar_Min { get; }
        public abstract int InGame_WorldText { get; }

        /// <summary>
        /// The debug menu is the one menu that has all three: a TouchInterceptor, a MinDepth and a
        /// MaxDepth.
        /// </summary>
        public abstract int Menu_Debug_TouchInterceptor { get; }
        public abstract int Menu_Debug_MinDepth { get; }
        public abstract int Menu_Debug_MaxDepth { get; }

        public abstract int ConsoleWindow_MinDepth { get; }
        public abstract int DebugStats { get; }
        
        public abstract int HUD_EventIcons { get; }
        public abstract int HUD_LevelBar_MinDepth { get; }

        public abstract int Menu_Achievements_TouchInterceptor { get; }
        public abstract int Menu_Achievements_MinDepth { get; }
        public abstract int Menu_ChangeName_TouchInterceptor { get; }
        public abstract int Menu_ChangeName_MinDepth { get; }

        public abstract int Menu_StorageContextMenu_TouchInterceptor { get; }
        public abstract int Menu_StorageContextMenu_MinDepth { get; }

        public abstract int Menu_IncentivizedAds_TouchInterceptor { get; }
        public abstract int Menu_IncentivizedAds_MinDepth { get; }

        public abstract int Menu_MapExpansion_TouchInterceptor { get; }
        public abstract int Menu_MapExpansion_MinDepth { get; }

        public abstract int Menu_NotEnoughResources_TouchInterceptor { get; }
        public abstract int Menu_NotEnoughResources_MinDepth { get; }

        public abstract int Menu_Quests_TouchInterceptor { get; }
        public abstract int Menu_Quests_MinDepth { get; }
        public abstract int Menu_QuestDetails_TouchInterceptor { get; }
        public abstract int Menu_QuestDetails_MinDepth { get; }
        
        public abstract int Menu_Social_TouchInterceptor { get; }
        public abstract int Menu_Social_MinDepth { get; }
        
        public abstract int Menu_WorldRecovery_MinDepth { get; }
        public abstract int Menu_WorldRecovery_TouchInterceptor { get; }

		public abstract int Menu_Settings_MinDepth { get; }
		public abstract int Menu_Settings_TouchInterceptor { get; }

		public abstract int Menu_AdvancedSettings_MinDepth { get; }
		public abstract int Menu_AdvancedSettings_TouchInterceptor { get; }

		public abstract int Menu_Help_MinDepth { get; }
        public abstract int Menu_Help_TouchInterceptor { get; }

        public abstract int Menu_FeatureTease_MinDepth { get; }
        public abstract int Menu_FeatureTease_TouchInterceptor { get; }

        public abstract int Menu_LandmarkRestore_MinDepth { get; }
        public abstract int Menu_LandmarkRestore_TouchInterceptor { get; }

        public abstract int Menu_ResourceOrderBoard_MinDepth { get; }
        public abstract int Menu_ResourceOrderBoard_TouchInterceptor { get; }

        /// <summary>
        /// The port menu and its send-away-early dialog each get their own separate pair.
        /// </summary>
        public abstract int Menu_TimedCargoShipmentPort_MinDepth { get; }
        public abstract int Menu_TimedCargoShipmentPort_TouchInterceptor { get; }
        public abstract int Menu_TimedCargoShipmentPort_SendAwayEarly_MinDepth { get; }
        public abstract int Menu_TimedCargoShipmentPort_SendAwayEarly_TouchInterceptor { get; }

        public abstract int Menu_LevelUp_MinDepth { get; }
        public abstract int Menu_LevelUp_TouchInterceptor { get; }

        /// <summary>
        /// Storefront, listings, create-sale and edit-sale each get their own pair.
        /// </summary>
        public abstract int Menu_PlayerMarket_Storefront_MinDepth { get; }
        public abstract int Menu_PlayerMarket_Storefront_TouchInterceptor { get; }
        public abstract int Menu_PlayerMarket_Listings_MinDepth { get; }
        public abstract int Menu_PlayerMarket_Listings_TouchInterceptor { get; }
        public abstract int Menu_PlayerMarket_CreateSale_MinDepth { get; }
        public abstract int Menu_PlayerMarket_CreateSale_TouchInterceptor { get; }

        public abstract int Menu_PlayerMarket_EditSale_MinDepth { get; }
        public abstract int Menu_PlayerMarket_EditSale_TouchInterceptor { get; }


        public abstract int Menu_ResolveMultipleWorlds_MinDepth { get; }
        public abstract int Menu_ResolveMultipleWorlds_TouchInterceptor { get; }

        public abstract int Menu_SpecialCurrency_TouchInterceptor { get; }
        public abstract int Menu_SpecialCurrency_MinDepth { get; }

        public abstract int Menu_Inbox_TouchInterceptor { get; }
        public abstract int Menu_Inbox_MinDepth { get; }
        public abstract int Menu_InboxMessage_TouchInterceptor { get; }
        public abstract int Menu_InboxMessage_MinDepth { get; }

        public abstract int Menu_SellBuilding_TouchInterceptor { get; }
        public abstract int Menu_SellBuilding_MinDepth { get; }

        public abstract int Menu_DecalSelection_TouchInterceptor { get; }
        public abstract int Menu_DecalSelection_MinDepth { get; }

        public abstract int Menu_WorldConfirmation_MinDepth { get; }
        public abstract int Menu_WorldConfirmation_TouchInterceptor { get; }

        public abstract int Menu_ManualWorldRecovery_MinDepth { get; }
        public abstract int Menu_ManualWorldRecovery_TouchInterceptor { get; }

        /// <summary>
        /// These are views rather than menus: the user info base has a background and a
        /// TouchInterceptor value, and the like notification has one value.
        /// </summary>
        public abstract int View_UserInfoBase_Background { get; }
        public abstract int View_UserInfoBase_TouchInterceptor { get; }

        public abstract int View_LikeNotification { get; }

        /// <summary>
        /// Unlike its neighbours this is named as a number of depths per world object; like every
        /// other member, its value comes only from the subclass.
        /// </summary>
        public abstract int NUM_MICRO_DEPTHS_PER_WORLD_OBJECT { get; }
        public abstract int InGame_FloatingTextMinDepth { get; }
        public abstract int InGame_FloatingTextMaxDepth { get; }

        public abstract int Menu_FacebookSignInCancelled_MinDepth { get; }
        public abstract int Menu_FacebookSignInCancelled_TouchInterceptor { get; }

        /// <summary>
        /// Runs before the subclass constructor body, so Get already returns the new instance while
        /// the subclass is still initializing.
        /// </summary>
        public SpriteDepths() : base() {
            s_instance = this;
        }
        /// <summary>
        /// Returns null before any subclass has been constructed.
        /// </summary>
        public static SpriteDepths Get {
            get { return s_instance; }
        }
        ~SpriteDepths() {
            // The reference check keeps a replaced instance that is being finalized from clearing
            // the one registered after it.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
    }
}
