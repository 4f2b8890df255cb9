// Stands in for Spine's Unity runtime (SkeletonDataAsset, SkeletonAnimation): a component that owns a Skeleton and an AnimationState and advances it every frame; it builds no mesh.
namespace Spine.Unity
{
	using UnityEngine;

	/// <summary>
	/// The exported skeleton: its JSON text, read once into SkeletonData.
	/// </summary>
	public class SkeletonDataAsset : ScriptableObject
	{
		public TextAsset skeletonJSON;

		private SkeletonData m_pSkeletonData;

		/// <summary>
		/// Null, with an error unless quiet, when the asset holds no skeleton JSON.
		/// </summary>
		public SkeletonData GetSkeletonData(bool bQuiet)
		{
			if (m_pSkeletonData != null)
				return m_pSkeletonData;
			if (skeletonJSON == null)
			{
				if (!bQuiet)
					Debug.LogError("Skeleton JSON file not set for SkeletonData asset: " + name);
				return null;
			}
			m_pSkeletonData = SkeletonData.FromJson(skeletonJSON.text);
			return m_pSkeletonData;
		}
	}

	/// <summary>
	/// Plays a skeleton's animations on the engine's frame loop, scaled by timeScale.
	/// </summary>
	public class SkeletonAnimation : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName;
		public float timeScale = 1f;
		public Skeleton skeleton;
		public AnimationState state;

		public Skeleton Skeleton { get { return skeleton; } }
		public AnimationState AnimationState { get { return state; } }

		/// <summary>
		/// A new game object with a mesh renderer and this component, built from the asset.
		/// </summary>
		public static SkeletonAnimation NewSkeletonAnimationGameObject(SkeletonDataAsset pSkeletonDataAsset)
		{
			GameObject pGameObject = new GameObject("New Spine GameObject");
			// The renderer holds the skeleton's material, as the runtime's renderer takes its atlas's.
			pGameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			SkeletonAnimation pAnimation = pGameObject.AddComponent<SkeletonAnimation>();
			pAnimation.skeletonDataAsset = pSkeletonDataAsset;
			pAnimation.Initialize(false);
			return pAnimation;
		}

		public void Initialize(bool bOverwrite)
		{
			if (skeleton != null && !bOverwrite)
				return;
			skeleton = null;
			state = null;
			if (skeletonDataAsset == null)
				return;
			SkeletonData pData = skeletonDataAsset.GetSkeletonData(false);
			if (pData == null)
				return;
			skeleton = new Skeleton(pData);
			if (!string.IsNullOrEmpty(initialSkinName))
				skeleton.SetSkin(initialSkinName);
			state = new AnimationState(new AnimationStateData(pData));
		}

		void Awake()
		{
			Initialize(false);
		}

		void Update()
		{
			Update(Time.deltaTime);
		}

		public void Update(float fDeltaTime)
		{
			if (state == null)
				return;
			state.Update(fDeltaTime * timeScale);
		}

		/// <summary>
		/// No mesh buffers are held, so there is nothing to release.
		/// </summary>
		public void ReleaseGPUBuffer()
		{
		}
	}
}
