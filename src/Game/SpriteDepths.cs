/*
 * Fixes every sprite depth that the base WB2D depth table asks for. Each override returns a
 * constant, so repeated reads always agree, and the latest instance is published through Get. Most
 * menus get a MinDepth and a higher TouchInterceptor, and many sit in back-to-back bands where one
 * menu's interceptor is one below the next menu's MinDepth. In-game layers follow: flying objects
 * and bubbles from 5257, a run of overlays from 15263, per-object world depths from 15334, and
 * ground, surface and terrain from 465336 up. Changing one value can run it into a neighbouring
 * band.
 */
using RALREVAN.TK2D;
using RALREVAN.WB2D;

namespace Game
{
    public class SpriteDepths : RALREVAN.WB2D.SpriteDepths
    {
    	//Statics
        private static SpriteDepths s_instance = null;
    
    	//Constructor
        public SpriteDepths() : base()
        {
        	// Each new instance replaces the one Get returns.
        	s_instance = this;
		}

		//Menu
		public override int Menu_SystemInfo_MinDepth                        {get {return 3;}}
		/// <summary>
		/// System info spans 3 to 24. DebugStats at 25 and InGame_ResourceDoober_MinDepth at 26
		/// follow straight on, and ConsoleWindow_MinDepth at 0 is below them all.
		/// </summary>
		public override int Menu_SystemInfo_TouchInterceptor                {get {return 24;}}
			                                                                                         
		/// <summary>
		/// The arrow is one above the change-name interceptor 1356, and the touch hole at 1383 sits
		/// just below the character dialog values.
		/// </summary>
		public override int TutorialArrow                                   {get{ return 1357;}}
		public override int TutorialTouchHole                               {get{ return 1383;}}
		
		/// <summary>
		/// The dialog pieces take five consecutive values, 1384 to 1388, with text lowest and
		/// background highest.
		/// </summary>
		public override int Character_Dialog_Text                           {get{ return 1384;}}
		public override int Character_Dialog_Text_Outline                   {get{ return 1385;}}
		public override int Character_Dialog_Character                      {get{ return 1386;}}
		public override int Character_Dialog_CharacterBackground            {get{ return 1387;}}
		public override int Character_Dialog_Background                     {get{ return 1388;}}
		
		/// <summary>
		/// The three director input states take consecutive values 1474 to 1476.
		/// </summary>
		public override int Director_UserInput_Hurrying                     {get{ return 1474;}}
		public override int Director_UserInput_Waiting                      {get{ return 1475;}}
		public override int Director_UserInput_Blocking                     {get{ return 1476;}}
		
		public override int Menu_ResourceStore_TouchInterceptor             {get {return 1624;}}
		public override int Menu_ResourceStore_MinDepth                     {get {return 1595;}}
		/// <summary>
		/// Split override 1138–1159, split test 1160–1181 and debug 1182–1202 form one unbroken
		/// chain, with the debug interceptor at 1203. InGame_ResourceDooberPool at 1136 sits just
		/// under this chain.
		/// </summary>
		public override int Menu_SplitTest_TouchInterceptor                 {get {return 1181;}}
		public override int Menu_SplitTest_MinDepth                         {get {return 1160;}}
		public override int Menu_SplitOverride_TouchInterceptor             {get {return 1159;}}
		public override int Menu_SplitOverride_MinDepth                     {get {return 1138;}}
		/// <summary>
		/// The splash screen band starts at 1307, right after the resolve-multiple-worlds
		/// interceptor 1306, and this blocker is one below the change-name minimum 1327.
		/// </summary>
		public override int StartupTouchBlocker                             {get {return 1326;}}

		/// <summary>
		/// Tool context menus start at 4106, 4138 and 4159, after the world editor at 4083. Hurry,
		/// production, upgrade, landmark and storage then chain without gaps: 4180–4214, 4215–4322,
		/// 4323–4379, 4380–4401 and 4402–4451.
		/// </summary>
		public override int Menu_ToolContextMenu_PlaceObject_MinDepth       {get {return 4106;}}
		public override int Menu_ToolContextMenu_RestoreBuilding_MinDepth   {get {return 4138;}}
		public override int Menu_ToolContextMenu_WorldEditor_MinDepth       {get {return 4159;}}
		public override int Menu_HurryContextMenu_TouchInterceptor          {get {return 4214;}}
		public override int Menu_HurryContextMenu_MinDepth                  {get {return 4180;}}
		
		public override int Menu_LandmarkContextMenu_TouchInterceptor       {get {return 4401;}}
		public override int Menu_LandmarkContextMenu_MinDepth               {get {return 4380;}}
		
		public override int Menu_ProductionContextMenu_TouchInterceptor     {get {return 4322;}}
		public override int Menu_ProductionContextMenu_MinDepth             {get {return 4215;}}
		
		public override int Menu_UpgradeContextMenu_TouchInterceptor        {get {return 4379;}}
		public override int Menu_UpgradeContextMenu_MinDepth                {get {return 4323;}}

		//InGame
		public override int InGame_Bubble_MinDepth                          {get {return 5263;}}
		/// <summary>
		/// Bubbles get a span of 10000 values, from 5263 to 15263. The pathfinding debugger at
		/// 15264 continues directly above it.
		/// </summary>
		public override int InGame_Bubble_MaxDepth                          {get {return 15263;}}

		//in game 2D
		public override int Menu_InGame_Buttons                             {get {return 3117;}}
		/// <summary>
		/// In-game text at 3115 is two below the buttons at 3117, and floating text starts at 3120.
		/// </summary>
		public override int Menu_InGame_Text                                {get {return 3115;}}
		
		/// <summary>
		/// Lies between the floating text range, which ends at 3159, and the user info background
		/// at 3305.
		/// </summary>
		public override int InventoryPopupIndicator_MinDepth                {get {return 3202;}}
		
		/// <summary>
		/// The timer bar minimum 15321 is one above InGame_WorldObjectAlwaysVisible 15320, and
		/// world text at 15332 is two below InGame_WorldObject_FIRST 15334.
		/// </summary>
		public override int InGame_WorldObjectTimerBar_Min                  {get {return 15321;}}
		public override int InGame_WorldText                                {get {return 15332;}}
		
		//Miscellaneous Systems
		public override int Menu_Debug_TouchInterceptor                     {get {return 1203;}}
		/// <summary>
		/// Debug is the only menu here with an explicit MaxDepth, 1202, one below its interceptor
		/// 1203.
		/// </summary>
		public override int Menu_Debug_MinDepth                             {get {return 1182;}}
		public override int Menu_Debug_MaxDepth                             {get {return 1202;}}
		public override int ConsoleWindow_MinDepth                          {get {return 0;}}
		public override int DebugStats                                      {get {return 25;}}
		public override int SplashScreen_MinDepth                           {get {return 1307;}}
		/// <summary>
		/// Event icons at 3759 are one below the level bar minimum 3760.
		/// </summary>
		public override int HUD_EventIcons                                  {get {return 3759;}}
		public override int HUD_LevelBar_MinDepth                           {get {return 3760;}}
		/// <summary>
		/// Resource order board, timed cargo, send-away-early, achievements, quests, quest details,
		/// special currency, inbox message, inbox, incentivized ads, feature tease, landmark
		/// restore and sell building fill 1971 to 2340 without gaps. Each MinDepth is one above the
		/// previous interceptor; quests, for example, starts at 2109, right after the achievements
		/// interceptor 2108.
		/// </summary>
		public override int Menu_Achievements_TouchInterceptor              {get {return 2108;}}
		public override int Menu_Achievements_MinDepth                      {get {return 2076;}}
		public override int Menu_ChangeName_TouchInterceptor                {get {return 1356;}}
		public override int Menu_ChangeName_MinDepth                        {get {return 1327;}}
		public override int Menu_StorageContextMenu_TouchInterceptor        {get {return 4451;}}
		public override int Menu_StorageContextMenu_MinDepth                {get {return 4402;}}
		public override int Menu_IncentivizedAds_TouchInterceptor           {get {return 2259;}}
		public override int Menu_IncentivizedAds_MinDepth                   {get {return 2230;}}
		public override int Menu_MapExpansion_TouchInterceptor              {get {return 1594;}}
		public override int Menu_MapExpansion_MinDepth                      {get {return 1542;}}
		/// <summary>
		/// Not-enough-resources spans 1909 to 1939 and stands apart from the chain that begins at
		/// 1971.
		/// </summary>
		public override int Menu_NotEnoughResources_TouchInterceptor        {get {return 1939;}}
		public override int Menu_NotEnoughResources_MinDepth                {get {return 1909;}}
		public override int Menu_Quests_TouchInterceptor                    {get {return 2130;}}
		public override int Menu_Quests_MinDepth                            {get {return 2109;}}
		public override int Menu_QuestDetails_TouchInterceptor              {get {return 2155;}}
		public override int Menu_QuestDetails_MinDepth                      {get {return 2131;}}
		/// <summary>
		/// Facebook sign-in cancelled 1730–1754, social 1755–1790, manual world recovery 1791–1815
		/// and world recovery 1816–1842 form another gapless chain.
		/// </summary>
		public override int Menu_Social_TouchInterceptor                    {get {return 1790;}}
		public override int Menu_Social_MinDepth                            {get {return 1755;}}
		public override int Menu_WorldRecovery_MinDepth                     {get {return 1816;}}
		public override int Menu_WorldRecovery_TouchInterceptor             {get {return 1842;}}
		/// <summary>
		/// Advanced settings 2701–2735 and help 2736–2758 adjoin, while settings starts later, at
		/// 2830.
		/// </summary>
		public override int Menu_AdvancedSettings_MinDepth                  {get {return 2701;}}
		public override int Menu_AdvancedSettings_TouchInterceptor          {get {return 2735;}}
		public override int Menu_Help_MinDepth                              {get {return 2736;}}
		public override int Menu_Help_TouchInterceptor                      {get {return 2758;}}
		public override int Menu_Settings_MinDepth                          {get {return 2830;}}
		public override int Menu_Settings_TouchInterceptor                  {get {return 2863;}}
		public override int Menu_FeatureTease_MinDepth                      {get {return 2260;}}
		public override int Menu_FeatureTease_TouchInterceptor              {get {return 2288;}}
		public override int Menu_LandmarkRestore_MinDepth                   {get {return 2289;}}
		public override int Menu_LandmarkRestore_TouchInterceptor           {get {return 2312;}}
		public override int Menu_ResourceOrderBoard_MinDepth                {get {return 1971;}}
		public override int Menu_ResourceOrderBoard_TouchInterceptor        {get {return 2024;}}
		public override int Menu_TimedCargoShipmentPort_MinDepth            {get {return 2025;}}
		public override int Menu_TimedCargoShipmentPort_TouchInterceptor    {get {return 2053;}}
		public override int Menu_TimedCargoShipmentPort_SendAwayEarly_MinDepth          {get {return 2054;}}
		public override int Menu_TimedCargoShipmentPort_SendAwayEarly_TouchInterceptor  {get {return 2075;}}
		/// <summary>
		/// Level up 1483–1541, map expansion 1542–1594 and resource store 1595–1624 chain together.
		/// </summary>
		public override int Menu_LevelUp_MinDepth                           {get {return 1483;}}
		public override int Menu_LevelUp_TouchInterceptor                   {get {return 1541;}}
		/// <summary>
		/// The player market bands run edit sale 2959–2990, create sale 2991–3028, storefront
		/// 3029–3065 and listings 3066–3087, back to back.
		/// </summary>
		public override int Menu_PlayerMarket_Storefront_MinDepth           {get {return 3029;}}
		public override int Menu_PlayerMarket_Storefront_TouchInterceptor   {get {return 3065;}}
		public override int Menu_PlayerMarket_Listings_MinDepth             {get {return 3066;}}
		public override int Menu_PlayerMarket_Listings_TouchInterceptor     {get {return 3087;}}
		public override int Menu_PlayerMarket_CreateSale_MinDepth           {get {return 2991;}}
		public override int Menu_PlayerMarket_CreateSale_TouchInterceptor   {get {return 3028;}}
		public override int Menu_PlayerMarket_EditSale_MinDepth             {get {return 2959;}}
		public override int Menu_PlayerMarket_EditSale_TouchInterceptor     {get {return 2990;}}
		public override int Menu_ResolveMultipleWorlds_MinDepth             {get {return 1276;}}
		public override int Menu_ResolveMultipleWorlds_TouchInterceptor     {get {return 1306;}}
		public override int Menu_SpecialCurrency_TouchInterceptor           {get {return 2177;}}
		public override int Menu_SpecialCurrency_MinDepth                   {get {return 2156;}}
		public override int Menu_Inbox_TouchInterceptor                     {get {return 2229;}}
		public override int Menu_Inbox_MinDepth                             {get {return 2207;}}
		public override int Menu_InboxMessage_TouchInterceptor              {get {return 2206;}}
		public override int Menu_InboxMessage_MinDepth                      {get {return 2178;}}
		public override int Menu_SellBuilding_TouchInterceptor              {get {return 2340;}}
		public override int Menu_SellBuilding_MinDepth                      {get {return 2313;}}
		public override int Menu_DecalSelection_TouchInterceptor            {get {return 1477;}}
		public override int Menu_DecalSelection_MinDepth                    {get {return 1440;}}
		/// <summary>
		/// The clearable and interactive decoration context menus return identical values, 4551 and
		/// 4587, so the two share one band.
		/// </summary>
		public override int Menu_Context_Clearable_MinDepth                 {get {return 4551;}}
		public override int Menu_Context_Clearable_TouchInterceptor		    {get {return 4587;}}
		public override int Menu_Context_InteractiveDecoration_MinDepth     {get {return 4551;}}
		public override int Menu_Context_InteractiveDecoration_TouchInterceptor {get {return 4587;}}
		
		/// <summary>
		/// World confirmation 1248–1275 and resolve multiple worlds 1276–1306 adjoin and lead into
		/// the splash screen at 1307.
		/// </summary>
		public override int Menu_WorldConfirmation_MinDepth                 {get {return 1248;}}
		public override int Menu_WorldConfirmation_TouchInterceptor         {get {return 1275;}}
		public override int Menu_ManualWorldRecovery_MinDepth               {get {return 1791;}}
		public override int Menu_ManualWorldRecovery_TouchInterceptor       {get {return 1815;}}

		public override int View_UserInfoBase_Background	                {get {return 3305;}}
		public override int View_UserInfoBase_TouchInterceptor              {get {return 3348;}}
		public override int View_LikeNotification							{get {return 3998;}}
		
		//floatingText
		public override int InGame_FloatingTextMinDepth                     {get {return 3120;}}
		public override int InGame_FloatingTextMaxDepth                     {get {return 3159;}}
		
		public override int Menu_FacebookSignInCancelled_MinDepth           {get {return 1730;}}
		public override int Menu_FacebookSignInCancelled_TouchInterceptor   {get {return 1754;}}

		public override int Menu_WorldEditor_MinDepth                       {get {return 4083;}}

		/// <summary>
		/// High flying objects 5257, building upgrade bubble 5258, speech bubble 5260 and low
		/// flying objects 5262 interleave just under the bubble minimum 5263.
		/// </summary>
		public override int InGame_FlyingObjects_High_Min                   {get{ return 5257;}}
		public override int InGame_FlyingObjects_Low_Min                    {get{ return 5262;}}
		
		//InGame World Objects
		public override int InGame_BuildingUpgradeBubble_MinDepth           {get {return 5258;}}
		public override int InGame_SpeechBubble_MinDepth                    {get {return 5260;}}
		/// <summary>
		/// Grabber overlay, grabber, debug person text, its background and the placing object take
		/// consecutive values 15265 to 15269.
		/// </summary>
		public override int InGame_BuildingGrabber_Overlay                	{get {return 15265;}}
		public override int InGame_BuildingGrabber                          {get {return 15266;}}
		public override int InGame_DebugPersonText                          {get {return 15267;}}
		public override int InGame_DebugPersonTextBackground                {get {return 15268;}}
		public override int InGame_PlacingObject                            {get {return 15269;}}
		public override int InGame_WorldObjectAlwaysVisible                 {get {return 15320;}}
		
		//Other depths. Generally global sprites
		public override int InGame_ResourceDooberPool                       {get {return 1136;}}
		public override int InGame_ResourceDoober_MinDepth                  {get {return 26;}}
		
		/// <summary>
		/// Road transitions 465336 and ground 465337 come first, and the grid at 465388 and
		/// expansion at 465389 follow. Surfaces then take 465390 to 475390, and terrain 475391 is
		/// the single value after them.
		/// </summary>
		public override int InGame_RoadTransitions                          {get {return 465336;}}
		public override int InGame_Ground                                   {get {return 465337;}}
		public override int InGame_Expansion                                {get {return 465389;}}
		public override int InGame_Surface_Min                              {get {return 465390;}}
		public override int InGame_Surface_Max                              {get {return 475390;}}
		public override int InGame_Terrain                                  {get {return 475391;}}
		
		public override int InGame_Grid                                     {get {return 465388;}}
		/// <summary>
		/// Suppose each world object takes 50 consecutive values starting here. Object index 2
		/// would then begin at 15334 + 2 × 50 = 15434, and the space below 465336 would hold 9000
		/// objects.
		/// </summary>
		public override int InGame_WorldObject_FIRST                        {get {return 15334;}}
		public override int NUM_MICRO_DEPTHS_PER_WORLD_OBJECT               {get {return 50;}}
		public override int InGame_PathfindingDebugger                      {get {return 15264;}}
        
        
        //***********
        //Properties
        //***********
        public static SpriteDepths Get
        {
            // Returns the last constructed instance, or null once the finalizer has cleared it.
            get
            {
                return s_instance;
            }
        }
        
        
        //***********
        //Destructor
        //***********
        ~SpriteDepths()
        {
            // Clears Get only if it still returns this instance.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
	}
}
