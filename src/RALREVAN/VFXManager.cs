using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN
{
	/// <summary>
	/// Creates particle effects from their prefabs under Resources/VFX, named by context, and
	/// cleans up after them: a one-shot effect handed over with RegisterVFX is destroyed once its
	/// particles are gone, and a delayed effect lives until it is declared dead and its last
	/// particles have faded. A missing prefab gives no effect (null).
	/// </summary>
	public class VFXManager : GameComponent
	{
		/// <summary>
		/// One instance of an effect prefab and the particle systems in it.
		/// </summary>
		public class RALREVANParticleSystem : IDestroyable
		{
			private GameObject m_pGameObject;
			private ParticleSystem[] m_ary_pParticleSystems;

			public RALREVANParticleSystem(GameObject pGameObject)
			{
				m_pGameObject = pGameObject;
				m_ary_pParticleSystems = pGameObject.GetComponentsInChildren<ParticleSystem>();
			}

			public GameObject GameObject { get { return m_pGameObject; } }

			/// <summary>
			/// True while any of its systems still emits or shows particles.
			/// </summary>
			public bool IsAlive
			{
				get
				{
					if (m_pGameObject == null)
					{
						return false;
					}
					foreach (ParticleSystem pSystem in m_ary_pParticleSystems)
					{
						if (pSystem.IsAlive())
						{
							return true;
						}
					}
					return false;
				}
			}

			public void Play()
			{
				foreach (ParticleSystem pSystem in m_ary_pParticleSystems)
				{
					pSystem.Play();
				}
			}

			public void Pause()
			{
				foreach (ParticleSystem pSystem in m_ary_pParticleSystems)
				{
					pSystem.Pause();
				}
			}

			/// <summary>
			/// Stops emitting; the particles already out live on.
			/// </summary>
			public void Stop()
			{
				foreach (ParticleSystem pSystem in m_ary_pParticleSystems)
				{
					pSystem.Stop();
				}
			}

			public void Destroy()
			{
				RALREVANEngine.SafeDestroy(ref m_pGameObject);
			}
		}

		/// <summary>
		/// An effect, usually looping, that its owner keeps: it lasts until the owner declares it
		/// dead (AddDeadDelayedVFX), then fades out and is destroyed. ForceStop destroys it at once.
		/// </summary>
		public class DelayedParticleSystem
		{
			private RALREVANParticleSystem m_pParticleSystem;

			public DelayedParticleSystem(RALREVANParticleSystem pParticleSystem)
			{
				m_pParticleSystem = pParticleSystem;
			}

			public RALREVANParticleSystem ParticleSystem { get { return m_pParticleSystem; } }

			public bool IsDead { get; set; }

			public void ForceStop()
			{
				IsDead = true;
				m_pParticleSystem.Destroy();
			}
		}

		private static VFXManager s_instance;

		private List<RALREVANParticleSystem> m_lst_pParticleSystems = new List<RALREVANParticleSystem>();
		private List<DelayedParticleSystem> m_lst_pDelayedParticleSystems = new List<DelayedParticleSystem>();

		public VFXManager()
		{
			s_instance = this;
		}

		~VFXManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public static VFXManager Get
		{
			get { return s_instance; }
		}

		public virtual void Initialize()
		{
			m_lst_pParticleSystems.Clear();
			m_lst_pDelayedParticleSystems.Clear();
		}

		// ----------------------------------------------------------------
		// Creating
		// ----------------------------------------------------------------
		private GameObject LoadPrefab(string strVFXContext)
		{
			string strFolder = GetArtScaleFolder(strVFXContext);
			string strPath = "VFX/" + (strFolder != null ? strFolder + "/" : string.Empty) + strVFXContext;
			return Resources.Load<GameObject>(strPath);
		}

		public bool IsVFXLooping(string strVFXContext)
		{
			GameObject pPrefab = LoadPrefab(strVFXContext);
			if (pPrefab == null)
			{
				return false;
			}
			foreach (ParticleSystem pSystem in pPrefab.GetComponentsInChildren<ParticleSystem>())
			{
				if (pSystem.loop)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// An instance placed at vPosition and fDepth under pParent, scaled by the auto-scale
		/// context when one is given, and put on iLayer unless it is -1.
		/// </summary>
		public RALREVANParticleSystem CreateVFX(string strVFXContext, Transform pParent, Vector3 vPosition, float fDepth = 0.0f, string strAutoScaleContext = null, int iLayer = -1)
		{
			GameObject pPrefab = LoadPrefab(strVFXContext);
			if (pPrefab == null)
			{
				return null;
			}

			GameObject pInstance = (GameObject)Object.Instantiate(pPrefab);
			pInstance.transform.SetParent(pParent, false);
			pInstance.transform.SetPositionXY(vPosition);
			pInstance.transform.SetLocalDepth(fDepth);
			if (strAutoScaleContext != null)
			{
				pInstance.transform.SetScaleXY(pInstance.transform.GetScaleXY() * GetAutoScale(strAutoScaleContext));
			}
			if (iLayer != -1)
			{
				foreach (Transform pChild in pInstance.GetComponentsInChildren<Transform>())
				{
					pChild.gameObject.layer = iLayer;
				}
			}
			return new RALREVANParticleSystem(pInstance);
		}

		public DelayedParticleSystem CreateDelayedVFX(string strVFXContext, Transform pParent, Vector3 vPosition, float fDepth = 0.0f, string strAutoScaleContext = null, int iLayer = -1)
		{
			RALREVANParticleSystem pParticleSystem = CreateVFX(strVFXContext, pParent, vPosition, fDepth, strAutoScaleContext, iLayer);
			return pParticleSystem == null ? null : new DelayedParticleSystem(pParticleSystem);
		}

		protected virtual float GetAutoScale(string strAutoScaleContext)
		{
			return 1.0f;
		}

		/// <summary>
		/// The subfolder of VFX that holds the art for the current scale; null for none.
		/// </summary>
		protected virtual string GetArtScaleFolder(string strVFXContext)
		{
			return null;
		}

		// ----------------------------------------------------------------
		// Handing over
		// ----------------------------------------------------------------
		public void RegisterVFX(RALREVANParticleSystem pParticleSystem)
		{
			if (pParticleSystem != null)
			{
				m_lst_pParticleSystems.Add(pParticleSystem);
			}
		}

		public void RegisterVFX(DelayedParticleSystem pParticleSystem)
		{
			if (pParticleSystem != null)
			{
				m_lst_pDelayedParticleSystems.Add(pParticleSystem);
			}
		}

		/// <summary>
		/// The owner is done with the effect: it stops emitting and goes once its particles are
		/// gone.
		/// </summary>
		public void AddDeadDelayedVFX(DelayedParticleSystem pParticleSystem)
		{
			pParticleSystem.IsDead = true;
			pParticleSystem.ParticleSystem.Stop();
			if (!m_lst_pDelayedParticleSystems.Contains(pParticleSystem))
			{
				m_lst_pDelayedParticleSystems.Add(pParticleSystem);
			}
		}

		public void DeleteVFX(ref RALREVANParticleSystem pParticleSystem)
		{
			if (pParticleSystem != null)
			{
				m_lst_pParticleSystems.Remove(pParticleSystem);
				DestroyVFX(pParticleSystem);
				pParticleSystem = null;
			}
		}

		public void EnableVFX(RALREVANParticleSystem pParticleSystem)
		{
			pParticleSystem.GameObject.SetActive(true);
		}

		public void DisableVFX(RALREVANParticleSystem pParticleSystem)
		{
			pParticleSystem.GameObject.SetActive(false);
		}

		private void DestroyVFX(RALREVANParticleSystem pParticleSystem)
		{
			pParticleSystem.Destroy();
			EventHandler.Get.Notify_VFXDestroyed(pParticleSystem);
		}

		public override void Update(float fDeltaTime)
		{
			for (int i = m_lst_pParticleSystems.Count - 1; i >= 0; --i)
			{
				if (!m_lst_pParticleSystems[i].IsAlive)
				{
					RALREVANParticleSystem pParticleSystem = m_lst_pParticleSystems[i];
					m_lst_pParticleSystems.RemoveAt(i);
					DestroyVFX(pParticleSystem);
				}
			}

			for (int i = m_lst_pDelayedParticleSystems.Count - 1; i >= 0; --i)
			{
				DelayedParticleSystem pDelayed = m_lst_pDelayedParticleSystems[i];
				if (pDelayed.IsDead && !pDelayed.ParticleSystem.IsAlive)
				{
					m_lst_pDelayedParticleSystems.RemoveAt(i);
					DestroyVFX(pDelayed.ParticleSystem);
				}
			}
		}
	}
}
