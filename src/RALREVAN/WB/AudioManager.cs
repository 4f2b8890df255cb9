/*
 * Extends the base audio manager for this game. On Initialize it prepares the game's audio data
 * and registers a fixed set of clip contexts, putting each one in either the music group or the
 * SFX group. The constructor stores the newest instance in a static field, so other code reaches
 * it through Get. The world-audio methods tie a clip to grid locations for one-shot or looped
 * playback; here they are empty virtual hooks, and the params overloads only wrap their arrays and
 * forward to the list versions. World music is excluded from shutdown.
 */
using RALREVAN;
using RALREVAN.TK2D;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB
{
    public class AudioManager : RALREVAN.AudioManager
    {
        /// <summary>
        /// Holds the most recently constructed instance; it stays null until a constructor runs, so
        /// Get returns null before then.
        /// </summary>
        private static AudioManager s_instance = null;

        public static AudioManager Get { get { return s_instance; } }

        public AudioManager() { s_instance = this; }

        /// <summary>
        /// The finalizer clears the static reference only if it still points at this object, so
        /// collecting an older instance does not wipe a newer one that replaced it.
        /// </summary>
        ~AudioManager() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

        public override void Initialize()
        {
            // The base setup runs first, then the game's audio data is initialized, and only after
            // both do the clip registrations begin.
            base.Initialize();

            AudioData_WB.Get.Initialize();

            // Each call pairs a clip context with a group: SplashIntro, WorldMusic and
            // LevelUpMusic go to Music, and every other context in this method goes to SFX.
            RegisterAudioClip(AudioClipContexts.Get.SplashIntro, AudioGroupContexts.Get.Music);
            RegisterAudioClip(AudioClipContexts.Get.WorldMusic, AudioGroupContexts.Get.Music);
            RegisterAudioClip(AudioClipContexts.Get.LevelUpPresentation, AudioGroupContexts.Get.SFX);

            RegisterAudioClip(AudioClipContexts.Get.PlaceBuilding, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.RelocateBuilding, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.BuildingUnderConstruction, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.BuildingConstructing_Proximity, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.BuildingWaitingForCompletion, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.BuildingConstructionCompletion, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.PlayerMarket_Listings_ShowNextList, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.PlayerMarket_SuccessfulItemPurchase, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.PlayerMarket_ItemSold, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.PlayerMarket_PostedItem, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.Inbox_ClickedEntry, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.TimedCargo_Arriving, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.TimedCargo_Departing, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.TimedCargo_FulfilledOrder, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.TimedCargo_FulfilledAllOrders, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.Building_PeriodicResourcesReady, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.Building_OrderFulfilled, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.Building_DecorationPlaced, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.Building_TrashedOrder, AudioGroupContexts.Get.SFX);

            RegisterAudioClip(AudioClipContexts.Get.ProductionContextMenu_TapEntry, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.BloopIn_Default, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.BloopOut_Default, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.Expansion_Purchase, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.Interactive_AddResource_Default, AudioGroupContexts.Get.SFX);

            RegisterAudioClip(AudioClipContexts.Get.Erase_Road, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.Erase_Surface, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.CountingXP_01, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.CountingXP_02, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.CountingXP_03, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.CountingXP_04, AudioGroupContexts.Get.SFX);

            RegisterAudioClip(AudioClipContexts.Get.Building_Tap_Constructing, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.Hurry_General, AudioGroupContexts.Get.SFX);
            // The proximity-named contexts are registered like any other SFX clip; nothing in this
            // method treats them differently.
            RegisterAudioClip(AudioClipContexts.Get.CarDriving_Proximity, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.CarStart_Proximity, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.CarEnd_Proximity, AudioGroupContexts.Get.SFX);

            RegisterAudioClip(AudioClipContexts.Get.LevelUpMusic, AudioGroupContexts.Get.Music);
        }

        /// <summary>
        /// Both ambient-audio methods are empty here, so calling them has no effect unless a
        /// subclass overrides them.
        /// </summary>
        public virtual void InitializeAmbientAudio() { }
        public virtual void StartAmbientAudio() { }

        /// <summary>
        /// A subclass overrides the list overload; it is empty here, so one-shot world audio plays
        /// nothing unless overridden.
        /// </summary>
        public virtual void PlayOneShotWorldAudio(int iAudioClipContext, string strWorldAudioContext, List<Vector2i> lst_vGridLocations) { }
        public void PlayOneShotWorldAudio(int iAudioClipContext, string strWorldAudioContext, params Vector2i[] ary_vGridLocations)
        {
            // The array is copied into a new list for the overridable overload; a call with no
            // locations passes an empty list, not null.
            List<Vector2i> lst_vGridLocations = new List<Vector2i>(ary_vGridLocations);

            PlayOneShotWorldAudio(iAudioClipContext, strWorldAudioContext, lst_vGridLocations);
        }

        /// <summary>
        /// Looped playback follows the same pattern as the one-shot pair: the list overload is the
        /// empty virtual, and the params overload only converts and forwards.
        /// </summary>
        public virtual void PlayLoopedWorldAudio(int iAudioClipContext, string strWorldAudioContext, List<Vector2i> lst_vGridLocations) { }
        public void PlayLoopedWorldAudio(int iAudioClipContext, string strWorldAudioContext, params Vector2i[] ary_vGridLocations)
        {
            List<Vector2i> lst_vGridLocations = new List<Vector2i>(ary_vGridLocations);

            PlayLoopedWorldAudio(iAudioClipContext, strWorldAudioContext, lst_vGridLocations);
        }

        /// <summary>
        /// Adding a location to a playing clip is likewise a no-op until overridden.
        /// </summary>
        public virtual void AddGridLocationToWorldAudio(int iAudioClipContext, Vector2i vGridLocation) { }
        /// <summary>
        /// bStopIfLastLocation tells the override whether removing the final grid location should
        /// also stop the clip; a source that goes away for good (a building destroyed or lifted
        /// for relocation) leaves it at its default and so stops the clip.
        /// </summary>
        public virtual void RemoveGridLocationFromWorldAudio(int iAudioClipContext, Vector2i vGridLocation, bool bStopIfLastLocation = true) { }

        protected override bool ShouldShutdownAudioClip(int iAudioClipContext)
        {
            // WorldMusic is never reported as needing shutdown, whatever the base class would
            // decide; every other context falls through to the base rule.
            if(iAudioClipContext == AudioClipContexts.Get.WorldMusic)   { return false; }

            return base.ShouldShutdownAudioClip(iAudioClipContext);
        }
    }
}
