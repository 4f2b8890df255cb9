/*
 * Plays sound effects and looped clips and keeps their volumes in sync with grouped volume
 * settings. Initialize builds audio groups from saved volume and enabled flags, then registers
 * clips, each tied to one group. One-shot sounds go through a single shared AudioSource,
 * pitch-shifted sounds get their own temporary source that Update destroys once it stops, and each
 * looped clip owns a persistent source. Any change to clip, group or temporary group volume flows
 * through SetTrueVolumeForAudioClipContext, which rewrites the live looped source's volume. Fades
 * are coroutines started on the engine object that step these volumes every frame.
 */
using AssetBundles;
using RALREVAN;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.Util;

namespace RALREVAN
{
    /// <summary>
    /// Single live instance reached through Get; a derived class can override the hooks that turn
    /// contexts into data keys and choose which clips Shutdown stops.
    /// </summary>
    public class AudioManager : GameComponent
    {
        #region Fields
        /// <summary>
        /// Each step multiplies pitch by this factor, so 12 steps doubles the pitch and -12 halves
        /// it.
        /// </summary>
        private const float sc_twelfthRootOfTwo = 1.0594630943593f;
        private const float sc_DefaultMasterVolume = 1.0f;

        /// <summary>
        /// Set by the most recently constructed instance.
        /// </summary>
        private static AudioManager s_instance = null;

        /// <summary>
        /// Shared by every unpitched PlayAudio call; PlayOneShot lets overlapping sounds share it.
        /// </summary>
        private AudioSource m_pAudioSource_FireAndForget = null;

        /// <summary>
        /// Per-clip state: the loaded clip or the path to load it from later, the clip's own volume
        /// multiplier, its group, and its looped source if one exists.
        /// </summary>
        private class AudioClipContextData
        {
            public int AudioClipContext;
            public AudioClip Clip;

            public string ClipPath;

            public AudioSource Source;
            public int AudioGroupContext;
            public float Volume;
        }

        /// <summary>
        /// Temporary sources made for pitch-shifted one-shots; Update removes each one once it has
        /// stopped playing.
        /// </summary>
        private List<AudioSource> m_lst_pAudioSources_PitchShifted = new List<AudioSource>();

        /// <summary>
        /// Keyed by clip context; Add in RegisterAudioClip means registering the same context twice
        /// throws.
        /// </summary>
        private Dictionary<int, AudioClipContextData> m_dct_iAudioClipContext_to_pData = new Dictionary<int, AudioClipContextData>();
        /// <summary>
        /// Keyed by group context; group lookups elsewhere insert a new group when the key is
        /// missing, except PlayAudio, PlayLoopedAudio and SetTrueVolumeForAudioClipContext, which
        /// index directly.
        /// </summary>
        private Dictionary<int, AudioGroup> m_dct_iGroupContext_to_pAudioGroup = new Dictionary<int, AudioGroup>();
        #endregion //Fields
        #region Constructors
        public AudioManager()
            : base()
        {
            s_instance = this;
        }

        #endregion //Constructors
        #region Destructors
        /// <summary>
        /// Clears the static only if it still points at this object, so a newer instance is left in
        /// place.
        /// </summary>
        ~AudioManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        #endregion //Destructors
        #region Properties
        public static AudioManager Get
        {
            get
            {
                return s_instance;
            }
        }

        #endregion //Properties
        #region Functions
        #region Interface
        /// <summary>
        /// Audio data must be initialized before RegisterAudioClip asks it for clip data, and the
        /// groups must exist before clips register into them.
        /// </summary>
        public virtual void Initialize()
        {
            AudioData_Base.Get.Initialize();

            m_pAudioSource_FireAndForget = RALREVANEngine.Get.gameObject.AddComponent<AudioSource>();

            //Create Audio Groups
            foreach (KeyValuePair<string, float> kvp in PersistentDataManager.Get.Data.AudioGroupVolumes)
            {
                // Saved keys are group contexts written as strings by RequestSave, so parsing
                // restores the same ints; each key must also appear in AudioGroupEnabled or the
                // indexer below throws.
                int iGroupContext = int.Parse(kvp.Key);
                float fVolume = kvp.Value;
                bool bEnabled = PersistentDataManager.Get.Data.AudioGroupEnabled[kvp.Key];
                m_dct_iGroupContext_to_pAudioGroup.Add(iGroupContext, new AudioGroup(fVolume, bEnabled));
            }

            //Initialize Audioclips
            RegisterAudioClip(AudioClipContexts.Get.Button_OnClick_Default, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.Menu_Open_Default, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.Menu_Close_Default, AudioGroupContexts.Get.SFX);
            RegisterAudioClip(AudioClipContexts.Get.BonusReward, AudioGroupContexts.Get.SFX);

            // The music and SFX group volumes are set to zero rather than disabling the groups, so
            // the play calls still run but come out silent.
            if (DebugOptions.Get.DisableAudio)
            {
                SetVolume(AudioGroupContexts.Get.Music, 0.0f);
                SetVolume(AudioGroupContexts.Get.SFX, 0.0f);
            }
        }

        /// <summary>
        /// Stops and destroys the looped source of every clip the ShouldShutdownAudioClip hook
        /// allows, iterating over a copy of the keys.
        /// </summary>
        public virtual void Shutdown()
        {
            List<int> lst_iAudioClipContexts = new List<int>(m_dct_iAudioClipContext_to_pData.Keys);
            for (int i = 0; i < lst_iAudioClipContexts.Count; ++i)
            {
                if (ShouldShutdownAudioClip(lst_iAudioClipContexts[i]))
                {
                    StopLoopedAudio(lst_iAudioClipContexts[i]);
                }
            }

            //Reset temp volumes
            foreach (KeyValuePair<int, AudioGroup> kvp in m_dct_iGroupContext_to_pAudioGroup)
            {
                // A temporary volume of 1 undoes any fade left by FadeOutAllAudio or
                // FadeInAllAudio.
                SetTempGroupVolume(kvp.Key, 1.0f);
            }
            
        }


        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);

            // On removal, i and iCount both step back so the element shifted into slot i is
            // checked next and the loop bound stays correct.
            for (int i = 0, iCount = m_lst_pAudioSources_PitchShifted.Count; i < iCount; ++i)
            {
                AudioSource pAudioSource = m_lst_pAudioSources_PitchShifted[i];
                if (!pAudioSource.isPlaying)
                {
                    //Destroy the audio source
                    GameObject.Destroy(pAudioSource);
                    m_lst_pAudioSources_PitchShifted.RemoveAt(i);
                    --i;
                    --iCount;
                }
            }
        }

        /// <summary>
        /// Loads clips that were registered with only a path; the path is cleared after the
        /// attempt, so a clip whose load returned null is not tried again.
        /// </summary>
        public void LoadClipsFromAssetBundle()
        {
            foreach (KeyValuePair<int, AudioClipContextData> kvp in m_dct_iAudioClipContext_to_pData)
            {
                if (kvp.Value.Clip == null)
                {
                    if (!string.IsNullOrEmpty(kvp.Value.ClipPath))
                    {
                        kvp.Value.Clip = AssetBundleManager.LoadAsset("audio", kvp.Value.ClipPath) as AudioClip;
                        kvp.Value.ClipPath = null;
                    }
                }
            }
        }
        #endregion //Interface
        #region Audio Group Functions
        /// <summary>
        /// The clip data may be null, in which case the entry has no clip and no path; a group that
        /// does not exist yet is created here.
        /// </summary>
        public void RegisterAudioClip(int iAudioClipContext, int iGroupContext)
        {
            AudioData_Base.AudioClipData pData = AudioData_Base.Get.GetAudioClipData(GetAudioClipContextString(iAudioClipContext));

            //Register the clip to the appropriate audio group
            AudioGroup pAudioGroup = m_dct_iGroupContext_to_pAudioGroup.TryGetValueOrInsertAndReturnNew(iGroupContext);
            pAudioGroup.RegiserAudioClipContext(iAudioClipContext);

            m_dct_iAudioClipContext_to_pData.Add(iAudioClipContext, new AudioClipContextData
            {
                AudioClipContext = iAudioClipContext,
                Clip = (pData == null ? null : pData.AudioClip),
                ClipPath = (pData == null ? null : pData.AudioClipPath),
                AudioGroupContext = iGroupContext,
                Volume = 1.0f,
            });
        }

        public void EnableAudioGroup(int iGroupContext)
        {
            AudioGroup pAudioGroup = m_dct_iGroupContext_to_pAudioGroup.TryGetValueOrInsertAndReturnNew(iGroupContext);
            pAudioGroup.Enable();
        }

        public void DisableAudioGroup(int iGroupContext)
        {
            AudioGroup pAudioGroup = m_dct_iGroupContext_to_pAudioGroup.TryGetValueOrInsertAndReturnNew(iGroupContext);
            pAudioGroup.Disable();
        }

        public void ToggleAudioGroup(int iGroupContext)
        {
            AudioGroup pAudioGroup = m_dct_iGroupContext_to_pAudioGroup.TryGetValueOrInsertAndReturnNew(iGroupContext);
            pAudioGroup.ToggleEnable();
        }

        public bool IsAudioGroupEnabled(int iGroupContext)
        {
            AudioGroup pAudioGroup = m_dct_iGroupContext_to_pAudioGroup.TryGetValueOrInsertAndReturnNew(iGroupContext);
            return pAudioGroup.IsEnabled;
        }

        /// <summary>
        /// Only looped sources are updated live; one-shots already playing keep the volume they
        /// started with.
        /// </summary>
        public void SetVolume(int iAudioGroupContext, float fVolume)
        {
            AudioGroup pAudioGroup = m_dct_iGroupContext_to_pAudioGroup.TryGetValueOrInsertAndReturnNew(iAudioGroupContext);
            pAudioGroup.SetVolume(fVolume);
            //Update volume for all clips that belong to the group
            foreach (int iAudioClipContext in pAudioGroup.AudioClipContexts)
            {
                this.SetTrueVolumeForAudioClipContext(iAudioClipContext);
            }
        }

        public float GetVolume(int iAudioGroupContext)
        {
            AudioGroup pAudioGroup = m_dct_iGroupContext_to_pAudioGroup.TryGetValueOrInsertAndReturnNew(iAudioGroupContext);
            return pAudioGroup.Volume;
        }

        /// <summary>
        /// Copies every group's volume and enabled flag into persistent data under the group
        /// context as a string, the same form Initialize parses.
        /// </summary>
        public void RequestSave()
        {
            foreach (KeyValuePair<int, AudioGroup> kvp in m_dct_iGroupContext_to_pAudioGroup)
            {
                AudioGroup pAudioGroup = kvp.Value;
                var strKey = kvp.Key.ToString();
                PersistentDataManager.Get.Data.AudioGroupVolumes[strKey] = pAudioGroup.Volume;
                PersistentDataManager.Get.Data.AudioGroupEnabled[strKey] = pAudioGroup.IsEnabled;
            }
            PersistentDataManager.Get.RequestSave();
        }

        #endregion //Audio Group Functions
        #region Audio Clip Play Functions
        /// <summary>
        /// The clip context must be registered, since its group is found by direct indexing; if the
        /// group is disabled nothing plays. Example: fVolume 0.5 with a true volume of 0.8 plays at
        /// 0.4, and iPitchSteps 12 gives pitch 2.0.
        /// </summary>
        public void PlayAudio(int iAudioClipContext, float fVolume = 1.0f, int iPitchSteps = 0)
        {
            AudioGroup pAudioGroup = m_dct_iGroupContext_to_pAudioGroup[GetAudioGroupContextFromAudioClipContext(iAudioClipContext)];

            if (pAudioGroup.IsEnabled)
            {
                if (m_dct_iAudioClipContext_to_pData.TryGetValue(iAudioClipContext, out AudioClipContextData pAudioClipContextData))
                {
                    AudioClip pAudioClip = pAudioClipContextData.Clip;

                    fVolume *= GetTrueVolume(iAudioClipContext, pAudioGroup);

                    if (iPitchSteps == 0)
                    {
                        m_pAudioSource_FireAndForget.PlayOneShot(pAudioClip, fVolume);
                    }
                    else
                    {
                        // A pitched sound needs its own source because pitch is a property of the
                        // source, not of the PlayOneShot call.
                        AudioSource pAudioSource = RALREVANEngine.Get.gameObject.AddComponent<AudioSource>();
                        pAudioSource.clip = pAudioClip;
                        pAudioSource.volume = fVolume;
                        pAudioSource.pitch = Mathf.Pow(sc_twelfthRootOfTwo, iPitchSteps);
                        pAudioSource.Play();
                        m_lst_pAudioSources_PitchShifted.Add(pAudioSource);
                    }
                }
            }
        }

        public void PlayLoopedAudio(int iAudioClipContext)
        {
            AudioGroup pAudioGroup = m_dct_iGroupContext_to_pAudioGroup[GetAudioGroupContextFromAudioClipContext(iAudioClipContext)];

            if (pAudioGroup.IsEnabled)
            {
                if (m_dct_iAudioClipContext_to_pData.TryGetValue(iAudioClipContext, out AudioClipContextData pAudioClipContextData))
                {
                    // A source that already exists is restarted with Play and keeps its current
                    // volume, which SetTrueVolumeForAudioClipContext keeps up to date.
                    if (pAudioClipContextData.Source != null)
                    {
                        pAudioClipContextData.Source.Play();
                    }
                    else
                    {
                        pAudioClipContextData.Source = RALREVANEngine.Get.gameObject.AddComponent<AudioSource>();
                        pAudioClipContextData.Source.clip = pAudioClipContextData.Clip;
                        pAudioClipContextData.Source.loop = true;
                        pAudioClipContextData.Source.volume = GetTrueVolume(iAudioClipContext, pAudioGroup);
                        pAudioClipContextData.Source.Play();
                    }
                }
            }
        }

        public void PauseLoopedAudio(int iAudioClipContext)
        {
            if (m_dct_iAudioClipContext_to_pData.TryGetValue(iAudioClipContext, out AudioClipContextData pAudioClipContextData))
            {
                if (pAudioClipContextData.Source != null)
                {
                    pAudioClipContextData.Source.Pause();
                }
            }
        }

        public void UnPauseLoopedAudio(int iAudioClipContext)
        {
            if (m_dct_iAudioClipContext_to_pData.TryGetValue(iAudioClipContext, out AudioClipContextData pAudioClipContextData))
            {
                if (pAudioClipContextData.Source != null)
                {
                    pAudioClipContextData.Source.UnPause();
                }
            }
        }

        /// <summary>
        /// The truth test on Source uses Unity's object check, which also treats an already
        /// destroyed component as absent.
        /// </summary>
        public virtual void StopLoopedAudio(int iAudioClipContext)
        {
            if (m_dct_iAudioClipContext_to_pData.TryGetValue(iAudioClipContext, out AudioClipContextData pAudioClipContextData))
            {
                if (pAudioClipContextData.Source)
                {
                    pAudioClipContextData.Source.Stop();
                    GameObject.Destroy(pAudioClipContextData.Source);
                    pAudioClipContextData.Source = null;
                }
            }
        }

        /// <summary>
        /// The base version recognizes no names and returns -1; a derived class supplies the
        /// mapping.
        /// </summary>
        public virtual int GetAudioClipContext(string strAudioClipContext)
        {
            return -1;
        }

        /// <summary>
        /// Returns false when the clip is unregistered, has no looped source, or its source is
        /// paused or stopped.
        /// </summary>
        public bool IsLoopedAudioPlaying(int iAudioClipContext)
        {
            if (m_dct_iAudioClipContext_to_pData.TryGetValue(iAudioClipContext, out AudioClipContextData pAudioClipContextData))
            {
                if (pAudioClipContextData.Source != null)
                {
                    return pAudioClipContextData.Source.isPlaying;
                }
            }
            return false;
        }

        public float GetAudioClipLength(int iAudioClipContext)
        {
            if (m_dct_iAudioClipContext_to_pData.TryGetValue(iAudioClipContext, out AudioClipContextData pAudioClipContextData))
            {
                return pAudioClipContextData.Clip.length;
            }
            return 0.0f;
        }

        public bool IsAudioClipSet(int iAudioClipContext)
        {
            if (m_dct_iAudioClipContext_to_pData.TryGetValue(iAudioClipContext, out AudioClipContextData pAudioClipContextData))
            {
                return (pAudioClipContextData.Clip != null);
            }
            return false;
        }

        /// <summary>
        /// The clip starts at its true volume and is dropped to zero in the same frame, then the
        /// coroutine raises the clip's own volume from 0 to 1 over fFadeTime.
        /// </summary>
        public void PlayLoopedAudio_FadeIn(int iAudioClipContext, float fFadeTime)
        {
            PlayLoopedAudio(iAudioClipContext);
            SetAudioClipVolume(iAudioClipContext, 0.0f);
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(this.Handle_FadeInAudio(iAudioClipContext, fFadeTime)));
        }

        /// <summary>
        /// The clip is stopped only after the fade reaches zero, then its stored volume is reset to
        /// full; a fade on a clip with no source just updates its stored volume.
        /// </summary>
        public void StopLoopedAudio_FadeOut(int iAudioClipContext, float fFadeTime)
        {
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(this.Handle_FadeOutAudio(iAudioClipContext, fFadeTime)));
        }

        public void FadeInAllAudio(float fFadeTime)
        {
            // Fades are applied through each group's temporary volume, so saved group volumes are
            // left alone.
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(this.Handle_FadeAllAudio(fFadeTime, 0.0f, 1.0f)));
        }

        public void FadeOutAllAudio(float fFadeTime)
        {
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(this.Handle_FadeAllAudio(fFadeTime, 1.0f, 0.0f)));
        }
        #endregion //Audio Clip Play Functions
        #region Hooks
        /// <summary>
        /// By default the context number as a string is the key into the audio data; override to
        /// use other keys.
        /// </summary>
        protected virtual string GetAudioClipContextString(int iAudioClipContext)
        {
            return iAudioClipContext.ToString();
        }

        protected virtual string GetAudioGroupContextString(int iAudioGroupContext)
        {
            return iAudioGroupContext.ToString();
        }
        #endregion //Hooks
        #region Helpers
        /// <summary>
        /// Sets only the clip's own multiplier; the other factors in GetTrueVolume are unchanged.
        /// </summary>
        protected void SetAudioClipVolume(int iAudioClipContext, float fVolume)
        {
            if (m_dct_iAudioClipContext_to_pData.TryGetValue(iAudioClipContext, out AudioClipContextData pAudioClipContextData))
            {
                pAudioClipContextData.Volume = fVolume;
                SetTrueVolumeForAudioClipContext(iAudioClipContext);
            }
        }

        protected void SetTempGroupVolume(int iAudioGroupContext, float fTempVolume)
        {
            AudioGroup pAudioGroup = m_dct_iGroupContext_to_pAudioGroup.TryGetValueOrInsertAndReturnNew(iAudioGroupContext);
            pAudioGroup.SetTempVolume(fTempVolume);
            //Update volume for all clips that belong to the group
            foreach (int iAudioClipContext in pAudioGroup.AudioClipContexts)
            {
                this.SetTrueVolumeForAudioClipContext(iAudioClipContext);
            }
        }

        /// <summary>
        /// Hook for Shutdown; the base version stops every clip.
        /// </summary>
        protected virtual bool ShouldShutdownAudioClip(int iAudioClipContext)
        {
            return true;
        }

        /// <summary>
        /// Returns -1 for an unregistered clip.
        /// </summary>
        private int GetAudioGroupContextFromAudioClipContext(int iAudioClipContext)
        {
            if (m_dct_iAudioClipContext_to_pData.TryGetValue(iAudioClipContext, out AudioClipContextData pAudioClipContextData))
            {
                return pAudioClipContextData.AudioGroupContext;
            }
            return -1;
        }

        /// <summary>
        /// Does nothing unless the clip has a looped source.
        /// </summary>
        private void SetTrueVolumeForAudioClipContext(int iAudioClipContext)
        {
            AudioGroup pAudioGroup = m_dct_iGroupContext_to_pAudioGroup[GetAudioGroupContextFromAudioClipContext(iAudioClipContext)];
            if (m_dct_iAudioClipContext_to_pData.TryGetValue(iAudioClipContext, out AudioClipContextData pAudioClipContextData))
            {
                if (pAudioClipContextData.Source != null)
                {
                    pAudioClipContextData.Source.volume = GetTrueVolume(iAudioClipContext, pAudioGroup);
                }
            }
        }

        /// <summary>
        /// Multiplies six factors: the clip's multiplier, the clip's data volume, the group volume,
        /// the group's temporary volume, the group's data volume and the master modifier (1 when no
        /// master audio JSON is loaded). Example: 0.5 × 1 × 0.8 × 1 × 1 × 1 = 0.4.
        /// </summary>
        private float GetTrueVolume(int iAudioClipContext, AudioGroup pAudioGroup)
        {
            JSON_MasterAudio pMasterAudioJson = JSONData.Get.MasterAudio;
            return m_dct_iAudioClipContext_to_pData[iAudioClipContext].Volume
                * AudioData_Base.Get.GetAudioClipVolume(GetAudioClipContextString(iAudioClipContext))
                * pAudioGroup.Volume
                * pAudioGroup.TempVolume
                * AudioData_Base.Get.GetAudioGroupVolume(GetAudioGroupContextString(GetAudioGroupContextFromAudioClipContext(iAudioClipContext)))
                * (pMasterAudioJson != null ? pMasterAudioJson.MasterAudioModifier : 1.0f);
        }

        private System.Collections.IEnumerator Handle_FadeInAudio(int iAudioClipContext, float fFadeTime)
        {
            // Waiting on the inner coroutine makes this one finish only when the fade is done.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(this.Handle_FadeAudio(iAudioClipContext, 0.0f, 1.0f, fFadeTime)));

        }

        private System.Collections.IEnumerator Handle_FadeOutAudio(int iAudioClipContext, float fFadeTime)
        {
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(this.Handle_FadeAudio(iAudioClipContext, 1.0f, 0.0f, fFadeTime)));
            // Stopping comes after the fade completes, and the clip volume is then reset to 1 so a
            // later PlayLoopedAudio is not silent.
            StopLoopedAudio(iAudioClipContext);
            SetAudioClipVolume(iAudioClipContext, 1.0f);
        }

        /// <summary>
        /// The do-while applies one volume step before the first Finished check; progress uses the
        /// engine's DeltaTime.
        /// </summary>
        private System.Collections.IEnumerator Handle_FadeAudio(int iAudioClipContext, float fStartVolume, float fEndVolume, float fFadeTime)
        {
            Progressor_0to1 pProg = new Progressor_0to1(fFadeTime);

            do
            {
                pProg.Update(RALREVANEngine.Get.DeltaTime);
                // Example: fading from 1 to 0 at progress 0.25 sets the clip volume to 0.75.
                float fVolume = Util.Math.GetInterpolatedValue(fStartVolume, fEndVolume, pProg.Progress);
                SetAudioClipVolume(iAudioClipContext, fVolume);

                yield return CoroutineCaches.NextFrame;
            }
            while (!pProg.Finished);
        }

        /// <summary>
        /// Every frame, every group gets the same interpolated temporary volume, so all looped
        /// sources are refreshed together.
        /// </summary>
        private System.Collections.IEnumerator Handle_FadeAllAudio(float fFadeTime, float fStartVolume, float fEndVolume)
        {
            Progressor_0to1 pProg = new Progressor_0to1(fFadeTime);

            do
            {
                pProg.Update(RALREVANEngine.Get.DeltaTime);
                float fTempVolume = Util.Math.GetInterpolatedValue(fStartVolume, fEndVolume, pProg.Progress);

                //Update Temp Volume on all audio groups
                foreach (KeyValuePair<int, AudioGroup> kvp in m_dct_iGroupContext_to_pAudioGroup)
                {
                    SetTempGroupVolume(kvp.Key, fTempVolume);
                }

                yield return CoroutineCaches.NextFrame;
            }
            while (!pProg.Finished);
        }
        #endregion //Helpers
        #endregion //Functions
    }
}
