/*
 * Counts live instances of three effect kinds so callers can skip spawning more once a tuned limit
 * is reached. The Register methods add particle systems or coin doobers to a set per kind, the
 * Notify methods remove them when they are destroyed, and the ShouldLimit queries compare each
 * set's size with a limit looked up by the kind's enum name. Each set is created on first
 * registration and set back to null when a removal empties it, so null means nothing of that kind
 * is live. A single static reference points at the most recently constructed instance.
 */
using System.Collections.Generic;
using UnityEngine;
using RALREVAN;

namespace Game
{
    public class EffectLimiter : GameComponent
    {
        #region SINGLETON
        private static EffectLimiter s_instance = null;
        public EffectLimiter()
        {
            // Each new instance replaces the static reference; the finalizer clears it only if it
            // was not replaced since.
            s_instance = this;
        }
        ~EffectLimiter()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        public static EffectLimiter Get
        {
            get { return s_instance; }
        }
        #endregion //SINGLETON

        HashSet<RALREVAN.VFXManager.RALREVANParticleSystem> m_set_VFX_CollectRent = null;
        HashSet<RALREVAN.VFXManager.RALREVANParticleSystem> m_set_VFX_CollectSC   = null;
        HashSet<RALREVAN.TK2D.ResourceDoober> m_set_pDoobers_FlyingCoins     = null;

        /// <summary>
        /// Member names double as keys into the tuning limit table, so renaming a member changes
        /// which limit is read.
        /// </summary>
        enum EffectTypes
        {
            CollectRent,
            CollectSC,
            FlyingCoins,
        }

        #region NOTIFICATIONS
        public void Notify_DooberDestroyed(RALREVAN.TK2D.ResourceDoober pDoober)
        {
            if (m_set_pDoobers_FlyingCoins != null)
            {
                m_set_pDoobers_FlyingCoins.Remove(pDoober);

                if (m_set_pDoobers_FlyingCoins.Count == 0)
                {
                    m_set_pDoobers_FlyingCoins = null;
                }
            }
        }

        public void Notify_VFXDestroyed(RALREVAN.VFXManager.RALREVANParticleSystem pParticleSystem)
        {
            // Both sets are checked because a particle system is removed from whichever set holds
            // it; a false Remove skips the emptiness check.
            if (m_set_VFX_CollectRent != null && m_set_VFX_CollectRent.Remove(pParticleSystem))
            {
                if (m_set_VFX_CollectRent.Count == 0)
                {
                    m_set_VFX_CollectRent = null;
                }
            }

            if (m_set_VFX_CollectSC != null && m_set_VFX_CollectSC.Remove(pParticleSystem))
            {
                if (m_set_VFX_CollectSC.Count == 0)
                {
                    m_set_VFX_CollectSC = null;
                }
            }
        }
        #endregion //NOTIFICATIONS

        #region REGISTRATION
        public void RegisterVFX_CollectRent(RALREVAN.VFXManager.RALREVANParticleSystem pParticleSystem)
        {
            if (m_set_VFX_CollectRent == null)
            {
                m_set_VFX_CollectRent = new HashSet<RALREVAN.VFXManager.RALREVANParticleSystem>();
            }

            // Being a set, registering the same particle system twice still counts it only once.
            m_set_VFX_CollectRent.Add(pParticleSystem);
        }

        public void RegisterVFX_CollectSC(RALREVAN.VFXManager.RALREVANParticleSystem pParticleSystem)
        {
            if (m_set_VFX_CollectSC == null)
            {
                m_set_VFX_CollectSC = new HashSet<RALREVAN.VFXManager.RALREVANParticleSystem>();
            }

            m_set_VFX_CollectSC.Add(pParticleSystem);
        }

        public void RegisterDoobers_FlyingCoins(List<RALREVAN.TK2D.ResourceDoober> lst_pDoobers)
        {
            if (m_set_pDoobers_FlyingCoins == null)
            {
                // An empty list still creates an empty set, which turns back to null on the next
                // Notify_DooberDestroyed call; a null list throws when its Count is read.
                m_set_pDoobers_FlyingCoins = new HashSet<RALREVAN.TK2D.ResourceDoober>();
            }

            // loop through the list
            for (int i = 0; i < lst_pDoobers.Count; ++i)
            {
                m_set_pDoobers_FlyingCoins.Add(lst_pDoobers[i]);
            }
        }
        #endregion //REGISTRATION

        #region QUERIES
        public bool ShouldLimitCollectRentEffect()
        {
            if (m_set_VFX_CollectRent == null)
            {
                return false;
            }

            // The comparison is inclusive: with a tuned limit of 5, five live effects already
            // return true, so a caller checking before each spawn stops at five.
            return m_set_VFX_CollectRent.Count >= JSONData.Get.Tuning_Game.EffectLimiter.CountLimitForEffectTypes.TryGetValueOrReturnDefault(EffectTypes.CollectRent.ToString());
        }

        public bool ShouldLimitCollectSCEffect()
        {
            if (m_set_VFX_CollectSC == null)
            {
                return false;
            }

            return m_set_VFX_CollectSC.Count >= JSONData.Get.Tuning_Game.EffectLimiter.CountLimitForEffectTypes.TryGetValueOrReturnDefault(EffectTypes.CollectSC.ToString());
        }

        public bool ShouldLimitFlyingCoinsEffect()
        {
            if (m_set_pDoobers_FlyingCoins == null)
            {
                return false;
            }

            return m_set_pDoobers_FlyingCoins.Count >= JSONData.Get.Tuning_Game.EffectLimiter.CountLimitForEffectTypes.TryGetValueOrReturnDefault(EffectTypes.FlyingCoins.ToString());
        }        

        #endregion //QUERIES
    }
}
