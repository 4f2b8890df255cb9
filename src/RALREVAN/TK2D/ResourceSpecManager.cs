using UnityEngine;

namespace RALREVAN.TK2D
{
    /// <summary>
    /// Builds tk2d sprites for resources from the asset keys in their specs.
    /// </summary>
    public class ResourceSpecManager : RALREVAN.ResourceSpecManager
    {
        /// <summary>
        /// Singleton.
        /// </summary>
        private static ResourceSpecManager s_instance;

        public ResourceSpecManager()
        {
            s_instance = this;
        }

        /// <summary>
        /// Singleton instance.
        /// </summary>
        public static ResourceSpecManager Get
        {
            get { return s_instance; }
        }

        ~ResourceSpecManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        /// <summary>
        /// Creates the sprite for resource.
        /// </summary>
        /// <param name="strResourceCode">String resource code.</param>
        /// <param name="strAssetType">String asset type.</param>
        /// <param name="fMinDepth">F minimum depth.</param>
        /// <param name="fMaxDepth">F max depth.</param>
        /// <param name="pParentTransform">P parent transform.</param>
        public tk2dSprite CreateSpriteForResource(string strResourceCode, string strAssetType, float fMinDepth, float fMaxDepth, Transform pParentTransform)
        {
            bool bIsListKey;
            // The asset key is either a direct sprite name or an asset list key, and bIsListKey
            // tells which.
            string strAssetKey = GetAsset(strResourceCode, strAssetType, out bIsListKey);
            if (bIsListKey == true)
            {
                RALREVANVisual2D pVisual = TK2DFactory.Get.CreateVisualFromAssetListKey(strAssetKey, fMinDepth, fMaxDepth, pParentTransform);
                // Assumes a list key always produces a RALREVANSprite. Any other visual makes the
                // cast yield null, and reading .Sprite then throws.
                return (pVisual as RALREVANSprite).Sprite;
            }
            else
            {
                // This path uses only fMinDepth, and fMaxDepth is ignored.
                return TK2DFactory.Get.CreateSprite(null, strAssetKey, fMinDepth, pParentTransform);
            }
        }
    }
}
