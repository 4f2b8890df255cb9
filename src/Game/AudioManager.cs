/*
 * Game-specific audio manager built on RALREVAN.WB2D.AudioManager. Initialize first runs the base
 * setup and initializes the game and board-game audio data, then registers each listed clip
 * context against either the SFX or the Music group, ending with the world-object clips. Ambient
 * sound is handled in two later steps: InitializeAmbientAudio requests three looped world sounds
 * and pauses them at once, and StartAmbientAudio plays them. The rest of the class wraps the base
 * int-based play, loop, pause and fade calls in AudioClipContext overloads, converts ids back to
 * enum names, and answers false for InGameMusic in the shutdown check.
 */
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using UnityEngine;

namespace Game
{
	public class AudioManager : RALREVAN.WB2D.AudioManager
	{
		// Create an Static Instance
		static private AudioManager s_instance;
		
		/// <summary>
		/// Each construction overwrites s_instance, so when several AudioManager objects exist, Get
		/// returns the last one created.
		/// </summary>
		public AudioManager()
		{
			s_instance = this;
		}
			
		~AudioManager()
		{
			// This check stops a finalizing older instance from clearing a reference that a newer
			// instance has already replaced.
			if (ReferenceEquals(s_instance, this))
			{
				s_instance = null;
			}
		}
		
		/// <summary>
		/// Returns null until an instance has been constructed.
		/// </summary>
		public static AudioManager Get 
		{
			get
			{
				return s_instance;
			}
		}
        
        /// <summary>
        /// Called on the very first frame of game execution. If you need to reference another Manager's Get value, 
        /// you will want to initialize it within "PerformLateInitialize".
        /// </summary>
        public override void Initialize()
        {
            // Base setup runs first; the audio data initialization and every registration below
            // happen after it.
            base.Initialize();
            
            // Both audio data objects are initialized before any clip is registered. Each is
            // reached through its own static Get, and if that Get returns null this line throws a
            // NullReferenceException.
            AudioData_Game.Get.Initialize();
            Dalvatia.AudioData_Monopoly.Get.Initialize();

            // Each call pairs a clip context id (the AudioClipContext value cast to int) with the
            // group id whose volume setting will govern it. Nearly every clip goes to SFX.
            RegisterAudioClip((int)AudioClipContext.CashCounting, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.SpendHC, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.EarnHC, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.EarnSC, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.EarnXP, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Pickup_ClearResource, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Pickup_SilverMineral, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Pickup_Wood, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Pickup_Agriculture, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Pickup_DefaultResource_1, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Pickup_DefaultResource_2, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Pickup_DefaultResource_3, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Pickup_DefaultResource_4, AudioGroupContexts.Get.SFX);
            // Pile and MegaPile each have a Slush twin registered right after them, with its own
            // context id.
            RegisterAudioClip((int)AudioClipContext.Pile, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Pile_Slush, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.MegaPile, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.MegaPile_Slush, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.LevelUp, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.LevelUp_WidenedEffect, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.LevelUp_COUNTING, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Map, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.SpendSC, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Rent_TapToCollect, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Rent_Collection, AudioGroupContexts.Get.SFX);
            // The music tracks go into the Music group so the music volume setting controls
            // them instead of the SFX one.
            RegisterAudioClip((int)AudioClipContext.BoardGameMusic, AudioGroupContexts.Get.Music);
            RegisterAudioClip((int)AudioClipContext.InGameMusic, AudioGroupContexts.Get.Music);
            RegisterAudioClip((int)AudioClipContext.IntroMusic, AudioGroupContexts.Get.Music);
            // LoadingScreen is also a Music-group clip, so the music volume, not the SFX volume,
            // applies to it.
            RegisterAudioClip((int)AudioClipContext.LoadingScreen, AudioGroupContexts.Get.Music);
            // From here registration returns to SFX, starting with the menu, store and inventory
            // UI sounds.
            RegisterAudioClip((int)AudioClipContext.MainMenu_Open, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.MainMenu_Close, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Store_Open, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Store_Close, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Store_ClickTab, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Store_ClickEntry, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Store_Purchase, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Store_Reject, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Store_Refresh, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Store_Reset, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Inventory_Open, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Inventory_Close, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_Pick_1, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_Drop_1, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_TokenAttachment, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_TokenDetachment, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_PassGo_NOCOUNTING, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_TokenMovingBetweenTiles, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_LandOnSquare, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_MarkerAppear, AudioGroupContexts.Get.SFX);
            // The three ambient loops are registered as ordinary SFX clips. InitializeAmbientAudio
            // and StartAmbientAudio later play them as loops, and because they sit in SFX, the SFX
            // volume rather than the music volume controls them.
            RegisterAudioClip((int)AudioClipContext.Ambient_Forest, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Ambient_Suburban, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Ambient_Beach, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_MarkerDisappear, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_FertiliserTile_Selected, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_FertiliserTile_Appear, AudioGroupContexts.Get.SFX);
            // Contexts marked NOCOUNTING are registered like every other context; the suffix
            // changes nothing in this method.
            RegisterAudioClip((int)AudioClipContext.BoardGame_LandOnTile_NOCOUNTING, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_LandOnUtility, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_LandOnRailroad, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_LandOnJail_NOCOUNTING, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_LandOnFreeParking_NOCOUNTING, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_LandOnChance, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_LandOnChest, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_LandOnGoToJail, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_DiceTumbling_1, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_DiceLanding, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_CardTransitioningIn, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_CardTransitioningOut, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Board_BoardStaticPassGo, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Board_BoardStaticPassGoSlush, AudioGroupContexts.Get.SFX);
            // Slush variants such as Chat_Suspense_Slush are separate contexts with their own ids,
            // not aliases of the plain clip, so each needs its own registration line.
            RegisterAudioClip((int)AudioClipContext.Chat_Laugh1, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Chat_Laugh2, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Chat_Laugh3, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Chat_Laugh4, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Chat_Applause, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Chat_Angry, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Chat_Suspense, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Chat_Suspense_Slush, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Chat_CuteLaugh, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Chat_GiggleLaugh, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Chat_Victory, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_Token_Appear, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_Token_Disappear, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_Token_TransitionInBuilding, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BoardGame_Token_TransitionOutBuilding, AudioGroupContexts.Get.SFX);
            // The board game's cues (AudioClipContexts_Monopoly), GeneralReward to TileTrackMarkerMoving_12.
            for (int iContext = (int)AudioClipContext.GeneralReward; iContext <= (int)AudioClipContext.TileTrackMarkerMoving_12; ++iContext)
                RegisterAudioClip(iContext, AudioGroupContexts.Get.SFX);
            // The loop above registers every integer between its two ends, whether or not an enum
            // member has that value. After it, registration goes back to one call per context.
            RegisterAudioClip((int)AudioClipContext.DoobersAndNotifications_GeneralReward, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.DoobersAndNotifications_GeneralRewardSlush, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.DoobersAndNotifications_MiniPack, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.DoobersAndNotifications_MiniPackSlush, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.DoobersAndNotifications_MiniPackItem, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Doobers_BonusTripleXP, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Doobers_BonusHCOneHole, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Tap_FreeParkingCar, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Tap_JailbirdJake, AudioGroupContexts.Get.SFX);
            // EarnCard is the last clip registered inline; the world-object clips follow through
            // InitializeWorldObjectAudioClips.
            RegisterAudioClip((int)AudioClipContext.EarnCard, AudioGroupContexts.Get.SFX);

            // Register World Object Audio Clips
            InitializeWorldObjectAudioClips();
        }
        
        /// <summary>
        /// Enter any ambience request here. 
        /// </summary>
        public override void InitializeAmbientAudio()
        {
            // Base ambient setup runs first, then the game's three loops are requested.
            base.InitializeAmbientAudio();           
            
            // Each loop is requested with its int context and the enum's own name as the string,
            // for example "Ambient_Forest", so both arguments name the same cue.
            PlayLoopedWorldAudio((int)AudioClipContext.Ambient_Forest, AudioClipContext.Ambient_Forest.ToString());
            PlayLoopedWorldAudio((int)AudioClipContext.Ambient_Suburban, AudioClipContext.Ambient_Suburban.ToString());
            PlayLoopedWorldAudio((int)AudioClipContext.Ambient_Beach, AudioClipContext.Ambient_Beach.ToString());

            // It is required that you call "Pause" so that the Update method can start playing the sound. 
            // If you do not call the Pause, it will simply stop the sound in place and not allow the current Volume to effect the playing sound.
            // This would result in Bugs where you turn off SFX or Music mid gameplay and will notice the changes but not a significant change in it's volume.
            PauseLoopedAudio(AudioClipContext.Ambient_Forest);
            // The three pauses mirror the three play requests above. A new ambient loop needs a
            // play request there, a pause here and a matching call in StartAmbientAudio.
            PauseLoopedAudio(AudioClipContext.Ambient_Suburban);
            PauseLoopedAudio(AudioClipContext.Ambient_Beach);
        }
        
        /// <summary>
        /// Plays the Audio that was set in the request in the "InitializeAmbientAudio" method.
        /// </summary>
        public override void StartAmbientAudio()
        {
            // Calls the enum overload of PlayLoopedAudio for the same three contexts requested and
            // paused in InitializeAmbientAudio.
            PlayLoopedAudio(AudioClipContext.Ambient_Forest);
            PlayLoopedAudio(AudioClipContext.Ambient_Suburban);
            PlayLoopedAudio(AudioClipContext.Ambient_Beach);
        }
        
        /// <summary>
        /// Enum convenience overload that forwards the int id to the base PlayAudio, with the float
        /// argument fixed at 1.0f.
        /// </summary>
        public void PlayAudio(AudioClipContext eAudioClipContext)
	    {
		    PlayAudio((int)eAudioClipContext, 1.0f);
	    }
	    
	    /// <summary>
	    /// The int cast routes this call to the base int overload. Without it, the call would bind
	    /// back to this enum method and recurse without end.
	    /// </summary>
	    public void PlayLoopedAudio(AudioClipContext eAudioClipContext)
	    {
		    PlayLoopedAudio((int)eAudioClipContext);
	    }
	    
	    /// <summary>
	    /// Same cast-and-forward pattern; InitializeAmbientAudio uses this overload to pause the
	    /// ambient loops.
	    /// </summary>
	    public void PauseLoopedAudio(AudioClipContext eAudioClipContext)
	    {
		    PauseLoopedAudio((int)eAudioClipContext);
	    }
	    
	    /// <summary>
	    /// Cast-and-forward counterpart to PauseLoopedAudio; the int cast again keeps the call from
	    /// binding back to this method.
	    /// </summary>
	    public void UnPauseLoopedAudio(AudioClipContext eAudioClipContext)
	    {
		    UnPauseLoopedAudio((int)eAudioClipContext);
	    }
	    
	    /// <summary>
	    /// Forwards the int id to the base StopLoopedAudio; the cast is needed here for the same
	    /// reason as in PlayLoopedAudio.
	    /// </summary>
	    public void StopLoopedAudio(AudioClipContext eAudioClipContext)
	    {
		    StopLoopedAudio((int)eAudioClipContext);
	    }

        /// <summary>
        /// Turns a context name into its int id. Null or empty gives -1; otherwise ToEnum converts
        /// the name, so "Ambient_Beach" yields the int value of AudioClipContext.Ambient_Beach.
        /// </summary>
        public override int GetAudioClipContext(string strAudioClipContext)
        {
            if (!string.IsNullOrEmpty(strAudioClipContext))
            {
                return (int)strAudioClipContext.ToEnum<AudioClipContext>();
            }
            return -1;
        }
        
        /// <summary>
        /// Both fade overloads pass the fade time unchanged to the base int version, along with the
        /// cast context id.
        /// </summary>
        public void PlayLoopedAudio_FadeIn(AudioClipContext eAudioClipContext, float fFadeTime)
        {
			PlayLoopedAudio_FadeIn((int)eAudioClipContext, fFadeTime);
        }
		
		/// <summary>
		/// Forwards fFadeTime and the int id to the base fade-out stop.
		/// </summary>
		public void StopLoopedAudio_FadeOut(AudioClipContext eAudioClipContext, float fFadeTime)
        {
			StopLoopedAudio_FadeOut((int)eAudioClipContext, fFadeTime);
        }

        /// <summary>
        /// InGameMusic is exempted: the override returns false for it without consulting the base,
        /// so the shutdown check never selects InGameMusic. Every other context gets the base
        /// class's answer.
        /// </summary>
        protected override bool ShouldShutdownAudioClip(int iAudioClipContext)
        {
            if (iAudioClipContext == (int)AudioClipContext.InGameMusic)
            {
                return false;
            }
            return base.ShouldShutdownAudioClip(iAudioClipContext);
        }

        /// <summary>
        /// Maps an int id back to its AudioClipContext name. The cast does not check the value, so
        /// an id with no matching enum member comes back as its number in text form, for example
        /// 999 gives "999".
        /// </summary>
        protected override string GetAudioClipContextString(int iAudioClipContext)
        {
            return ((AudioClipContext)iAudioClipContext).ToString();
        }

        /// <summary>
        /// Same conversion for group ids, using the AudioGroupContext enum rather than the
        /// AudioGroupContexts properties.
        /// </summary>
        protected override string GetAudioGroupContextString(int iAudioGroupContext)
        {
            return ((AudioGroupContext)iAudioGroupContext).ToString();
        }
        
        /// <summary>
        /// Registers the world-object clips, each in the SFX group. The method is private and is
        /// called only at the end of Initialize.
        /// </summary>
        private void InitializeWorldObjectAudioClips()
        {
            RegisterAudioClip((int)AudioClipContext.Train_Arriving, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Train_Departing, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Bakehouse_Completion, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Bakehouse_Dispense, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BatterySmall_Ready, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.BatterySmall_Fulfilled, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Energy_Ready, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Energy_Ready_Slush, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.EnergyWind_Completion, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Piggery_Fulfilled, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Scarecrow_Chatter, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Scarecrow_Movement, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Scarecrow_Movement_Slush, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Scarecrow_The_Beginning_Of_The_End, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.ExpansionTile_BuyButton, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.ExpansionTile_BuyButton_Bopper, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.ExpansionTile_BuyButton_Click, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.ExpansionTile_BuyButton_Blink, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.ExpansionTile_AorB_Fanfare, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.EmergingTrader_Appear_01, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.EmergingTrader_Appear_02, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.EmergingTrader_Leaving, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.EmergingTrader_AdOpen, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.EmergingTrader_Plus_ResourcePickup, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.EmergingTrader_GetItemButtonClick, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.EmergingTrader_BonusAvailableTap, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.ItemEvent_Launch, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.ItemEvent_CargoDrop, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.ItemEvent_TouchDown, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.ItemEvent_PlaneArrives, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.ItemEvent_PlaneFlyBy, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.PlaneFlying_Overhead, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.WoodenBridge_OpenRoad, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.WoodenBridge_TransitionLand, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.WoodenBridge_TransitionWater, AudioGroupContexts.Get.SFX);
            // Names such as WoodenBridge_Ambient and Chicken_Ambient are registered here as
            // ordinary SFX. Only the three Ambient_* contexts are turned into loops in
            // InitializeAmbientAudio.
            RegisterAudioClip((int)AudioClipContext.WoodenBridge_Ambient, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.WoodenArrowSign_Click, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.PlaymatSpecialZone_OpenFromArrow, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.PlaymatSpecialZone_Bouncer, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.PlaymatSpecialZone_Tip, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.PlaymatSpecialZone_CollectReward, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.PlaymatSpecialZone_Close, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Chicken_Ambient, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Chicken_Button, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Chicken_Button_Bopper, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Chicken_Flapping, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Chicken_Flapping_AndWind, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Chicken_ITwasAniceCOOP, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.ChickenCoop_ItemCollection, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.ChickenCoop_ItemCollection_Bopper, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.ChickenCoop_PickedUpEgg, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.ChickenEgg_AchievementPlus, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Clear_Bush, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Ship_Arriving, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Ship_Departing, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Ship_Restored, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.Building_PartyCelebration, AudioGroupContexts.Get.SFX);
            RegisterAudioClip((int)AudioClipContext.CollectElectricity, AudioGroupContexts.Get.SFX);
        }
    }
}
