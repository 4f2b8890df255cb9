// Stands in for Unity's standard image effects (BlurOptimized, DepthOfField): camera components that keep their settings and render nothing.
namespace UnityStandardAssets.ImageEffects
{
	using UnityEngine;

	public class BlurOptimized : MonoBehaviour
	{
		public float blurSize = 3f;
	}

	public class DepthOfField : MonoBehaviour
	{
		public float focalLength = 10f;
	}
}
