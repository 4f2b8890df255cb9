/*
 * Builds tk2d display objects (sprites, sliced and clipped sprites, sprites made from a raw
 * texture, layered visuals from an asset list, buttons, masks, scrollable areas, animation clips
 * and batchers) and wires each one into the scene. Most builders follow the same order:
 * instantiate a prefab from MTLTK2D with no parent, resolve the atlas, assign collection and
 * texture, then call FinishConstruction to parent, scale, depth, rename and layer the object, and
 * finally turn off shadows on its renderers. Button builders then set borders and anchor,
 * subscribe touch handlers, refresh the collider, add text and attach the click sound, in that
 * order. The factory is reached through a static instance that the most recently constructed
 * object sets.
 */
using UnityEngine;
using UnityEngine.Rendering;
using RALREVAN.Util;
using RALREVAN.Spine;

namespace RALREVAN.TK2D
{
    /// <summary>
    /// Holds no per-instance state beyond the static instance reference, so every builder works
    /// only from its arguments and the shared MTLTK2D and JSONData lookups.
    /// </summary>
    public sealed class TK2DFactory : GameComponent
    {
        //Singleton implementation.
        private static TK2DFactory s_instance;
        /// <summary>
        /// Each construction overwrites the static reference, so Get always returns the most
        /// recently created factory, and returns null until one has been constructed.
        /// </summary>
        public TK2DFactory() { s_instance = this; }
        /// <summary>
        /// Returns whatever the constructor last stored; after the finalizer of that same instance
        /// runs it returns null.
        /// </summary>
        public static TK2DFactory Get { get { return s_instance; } }
        /// <summary>
        /// The depth to pass for a sprite that sits at its parent's depth.
        /// </summary>
        public static readonly float s_fUseDefaultSpriteDepth = 0f;
        /// <summary>
        /// Clears the static reference when the instance is finalized, unless a newer instance
        /// has already replaced it.
        /// </summary>
        ~TK2DFactory() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

        #region Constructors
        //Sprite constructors.
        public tk2dSprite CreateSprite(string strAtlasName, string strTextureName, float fDepth, Transform pParentTransform)
        {
            // The name-based overload passes false and a dummy ID of -1, so the full builder
            // resolves the texture by name and may derive the atlas from it.
            return CreateSprite(strAtlasName, false, -1, strTextureName, fDepth, pParentTransform);
        }

        public tk2dSprite CreateSprite(string strAtlasName, int iTextureID, float fDepth, Transform pParentTransform)
        {
            // The ID-based overload passes true and a null name; in this path the atlas is never
            // derived, so strAtlasName must name a real atlas.
            return CreateSprite(strAtlasName, true, iTextureID, null, fDepth, pParentTransform);
        }

        //Sliced sprite constructors.
        public tk2dSlicedSprite CreateSlicedSprite(string strAtlasName, string strTextureName, ScreenNineGridBorders borders, float fDepth, Transform pParentTransform)
        {
            // Passes false and -1 so the full builder looks the texture up by name and can infer
            // the atlas; borders may be null to use the per-texture table.
            return CreateSlicedSprite(strAtlasName, false, -1, strTextureName, borders, fDepth, pParentTransform);
        }

        public tk2dSlicedSprite CreateSlicedSprite(string strAtlasName, int iTextureID, ScreenNineGridBorders borders, float fDepth, Transform pParentTransform)
        {
            // Passes true and a null texture name, so the caller must supply both the atlas name
            // and non-null borders to avoid the table lookup by name.
            return CreateSlicedSprite(strAtlasName, true, iTextureID, null, borders, fDepth, pParentTransform);
        }

        //Clipped sprite constructors.
        public tk2dClippedSprite CreateClippedSprite(string strAtlasName, string strTextureName, float fDepth, Transform pParentTransform)
        {
            // Same name-based routing as the plain sprite overloads, sending -1 as an unused ID.
            return CreateClippedSprite(strAtlasName, false, -1, strTextureName, fDepth, pParentTransform);
        }

        public tk2dClippedSprite CreateClippedSprite(string strAtlasName, int iTextureID, float fDepth, Transform pParentTransform)
        {
            // Same ID-based routing as the plain sprite overloads, sending a null name and relying
            // on the caller's atlas name.
            return CreateClippedSprite(strAtlasName, true, iTextureID, null, fDepth, pParentTransform);
        }


        #endregion

        #region Full Constructors
        //Sprite constructor.
        public tk2dSprite CreateSprite(string strAtlasName, bool bUseIDForTexture, int iTextureID, string strTextureName, float fDepth, Transform pParentTransform)
        {
            // Instantiated with no parent; FinishConstruction reparents it later, after the
            // texture is set.
            tk2dSprite pSprite = MTLTK2D.Get.SpritePrefab.InstantiateFromPrefab(null).GetComponent<tk2dSprite>();
            // The atlas is inferred from the texture name only on the name path and only when the
            // caller gave a null or empty atlas name; a non-empty name is always used as given.
            if(bUseIDForTexture == false)
            {
                if(strAtlasName == null || strAtlasName == string.Empty)
                    strAtlasName = MTLTK2D.Get.GetAtlasNameFromTextureName(strTextureName, true);
            }
            // The collection has to be assigned before SetTextureOnSprite, because the texture
            // name or ID is resolved against this atlas.
            pSprite.Collection = MTLTK2D.Get.GetAtlasDataFromAtlasName(strAtlasName);
            if(bUseIDForTexture == true)
            {
                SetTextureOnSprite(pSprite, iTextureID);
            }
            else
            {
                SetTextureOnSprite(pSprite, strTextureName);
            }
            // The object name suffix is the texture name, or on the ID path the ID as text, so ID
            // 12 yields a name ending in " 12".
            FinishConstruction(pSprite.gameObject, fDepth, (bUseIDForTexture == false) ? strTextureName : iTextureID.ToString(), pParentTransform);
            MeshRenderer pRenderer = pSprite.GetComponent<MeshRenderer>();
            // Turns off casting and receiving shadows on the sprite's mesh renderer; every sprite
            // and button builder here applies the same two settings.
            pRenderer.shadowCastingMode = ShadowCastingMode.Off;
            pRenderer.receiveShadows = false;
            return pSprite;
        }

        /// <summary>
        /// Builds a sprite directly from a Texture2D instead of an atlas entry, so no atlas lookup
        /// happens and the object is named after the texture's name.
        /// </summary>
        public tk2dSpriteFromTexture CreateSpriteFromTexture(Texture2D pTexture, float fDepth, Transform pParentTransform)
        {
            tk2dSpriteFromTexture pSprite = MTLTK2D.Get.SpriteFromTexturePrefab.InstantiateFromPrefab(null).GetComponent<tk2dSpriteFromTexture>();
            // The texture is assigned first and ForceBuild then runs, so the sprite's geometry is
            // rebuilt from that texture before it is parented and layered.
            pSprite.texture = pTexture;
            pSprite.ForceBuild();
            FinishConstruction(pSprite.gameObject, fDepth, pTexture.name, pParentTransform);
            MeshRenderer pRenderer = pSprite.GetComponent<MeshRenderer>();
            pRenderer.shadowCastingMode = ShadowCastingMode.Off;
            pRenderer.receiveShadows = false;
            return pSprite;
        }

        /// <summary>
        /// Turns an asset list into one visual: the first entry becomes the root, parented to
        /// pParentTransform, and every later entry is created under the root's transform and added
        /// to it as a child. Each entry is an animation, a static sprite or a Spine skeleton,
        /// checked in that order. An empty list leaves the loop unrun and returns null.
        /// </summary>
        public RALREVANVisual2D CreateVisualFromAssetListKey(string strAssetListKey, float fMinDepth, float fMaxDepth, Transform pParentTransform)
        {
            // Looks the list up by key in the TK2D asset map loaded through JSONData.
            JSON_AssetMap_TK2D.JSON_AnimationOrSprite[] arrAssets = JSONData.Get.AssetMap_TK2D.SpriteAssetLists.TryGetValueOrReturnDefault(strAssetListKey);
            RALREVANVisual2D pVisual = null;
            // Count is cached once, and the depth formula below divides by Count - 1, which is
            // only evaluated for i ≥ 1, so a single-entry list never divides by zero.
            for(int i = 0, Count = arrAssets.Length; i < Count; i++)
            {
                JSON_AssetMap_TK2D.JSON_AnimationOrSprite jAsset = arrAssets[i];
                float fDepth;
                Transform pTransform;
                // Entry 0 is the root: it sits directly under the caller's transform at fMinDepth.
                if(i == 0)
                {
                    pTransform = pParentTransform;
                    fDepth = fMinDepth;
                }
                else
                {
                    // Later entries are parented to the root visual built at i == 0, not to the
                    // caller's transform.
                    pTransform = pVisual.GetTransform();
                    // Spreads later entries by their share of the list: with fMinDepth 1,
                    // fMaxDepth 3 and three entries, i = 1 gives (3 - 1) × 0.5 = 1 and i = 2 gives
                    // (3 - 1) × 1 = 2, measured under the root's transform.
                    fDepth = (fMaxDepth - fMinDepth) * ((float)i / (float)(Count - 1));
                }
                // Holds the visual built for this entry whatever its kind, so scaling and
                // attaching below are shared by all three branches.
                RALREVANVisual2D ch = null;
                if(jAsset.Animation != null)
                {
                    tk2dSpriteAnimationClip pAnimation = jAsset.Animation.GetClip();
                    // An animated entry starts as a plain sprite with the
                    // "WhiteSquare_MiddleCenter" texture; the clip played next supplies the frames
                    // it shows.
                    tk2dSprite pSprite = TK2DFactory.Get.CreateSprite(null, "WhiteSquare_MiddleCenter", fDepth, pTransform);
                    // The animator component is added to the sprite before GetAnimator is called
                    // on the next line.
                    TK2DFactory.Get.CreateAnimatorForSprite(pSprite);
                    pSprite.GetAnimator().Play(pAnimation);
                    if(jAsset.Animation.AllowRandomAngularOffset)
                    {
                        // When the entry allows it, the sprite gets a random starting rotation
                        // between 0 and 360 degrees.
                        pSprite.SetRotation_Degrees(Math.GetRandomValueInRange(0f, 360f));
                    }
                    ch = new RALREVANSprite(pSprite);
                }
                else if(jAsset.Sprite != null)
                {
                    tk2dSprite pSprite = TK2DFactory.Get.CreateSprite(null, jAsset.Sprite, fDepth, pTransform);
                    ch = new RALREVANSprite(pSprite);
                }
                else if(jAsset.SpineAnimation != null)
                {
                    // Builds a Spine skeleton from the entry's asset string at this depth and
                    // parent, with the entry's scale context.
                    RALREVANSkeleton2D pSkeleton = new RALREVANSkeleton2D(jAsset.SpineAnimation.Asset.String, fDepth, pTransform, jAsset.SpineAnimation.ScaleContext,
                        8);
                    // Spine objects do not go through FinishConstruction, so the current render
                    // layer is applied to them here.
                    pSkeleton.SetRenderLayer(MTLTK2D.Get.CurrentRenderLayer);
                    if(jAsset.SpineAnimation.Animation != null)
                    {
                        // Plays the named animation only when one is given; the Loop flag from the
                        // entry decides whether it repeats.
                        pSkeleton.PlayAnimation(jAsset.SpineAnimation.Animation, true, jAsset.SpineAnimation.Loop);
                    }
                    ch = pSkeleton;
                }
                // An explicit scale takes priority over a target size. The size path treats the
                // child as a RALREVANBaseSprite.
                if(jAsset.Scale != null)
                {
                    ch.SetScaleXY(jAsset.Scale.V2);
                }
                else if(jAsset.SizeForScale != null)
                {
                    (ch as RALREVANBaseSprite).SetScaleForSize(jAsset.SizeForScale.V2);
                }
                // The first visual built becomes the result, and every later one is attached to
                // it.
                if(i == 0)
                {
                    pVisual = ch;
                }
                else
                {
                    // Registers the child with the root visual, in addition to the transform
                    // parenting done when it was created.
                    pVisual.AddChild(ch);
                }
            }
            // The root visual of the list, or null when the list was empty.
            return pVisual;
        }

        //Sliced sprite constructor.
        public tk2dSlicedSprite CreateSlicedSprite(string strAtlasName, bool bUseIDForTexture, int iTextureID, string strTextureName, ScreenNineGridBorders borders, float fDepth, Transform pParentTransform)
        {
            // Same sequence as the plain sprite builder, using the sliced-sprite prefab.
            tk2dSlicedSprite pSprite = MTLTK2D.Get.SlicedSpritePrefab.InstantiateFromPrefab(null).GetComponent<tk2dSlicedSprite>();
            if(bUseIDForTexture == false)
            {
                if(strAtlasName == null || strAtlasName == string.Empty)
                    strAtlasName = MTLTK2D.Get.GetAtlasNameFromTextureName(strTextureName, true);
            }
            // The atlas is assigned before the texture so the texture name or ID resolves within
            // it.
            pSprite.Collection = MTLTK2D.Get.GetAtlasDataFromAtlasName(strAtlasName);

            if(bUseIDForTexture == true)
            {
                SetTextureOnSprite(pSprite, iTextureID);
            }
            else
            {
                SetTextureOnSprite(pSprite, strTextureName);
            }

            // Name suffix is the texture name on the name path, or the ID as text on the ID path.
            FinishConstruction(pSprite.gameObject, fDepth, (bUseIDForTexture == false) ? strTextureName : iTextureID.ToString(), pParentTransform);
            
            MeshRenderer pRenderer = pSprite.GetComponent<MeshRenderer>();
            pRenderer.shadowCastingMode = ShadowCastingMode.Off;
            pRenderer.receiveShadows = false;

            // Borders are applied last. When borders is null they come from the nine-grid border
            // table keyed by strTextureName; otherwise the caller's borders are converted with
            // ToBorders.
            pSprite.SetBorders(((borders == null) ? JSONData.Get.NineGridBorders.BorderSizes[strTextureName] : borders).ToBorders());

            return pSprite;
        }

        //Clipped sprite constructor.
        public tk2dClippedSprite CreateClippedSprite(string strAtlasName, bool bUseIDForTexture, int iTextureID, string strTextureName, float fDepth, Transform pParentTransform)
        {
            tk2dClippedSprite pSprite = MTLTK2D.Get.ClippedSpritePrefab.InstantiateFromPrefab(null).GetComponent<tk2dClippedSprite>();
            
            if(bUseIDForTexture == false)
            {
                if(strAtlasName == null || strAtlasName == string.Empty)
                    strAtlasName = MTLTK2D.Get.GetAtlasNameFromTextureName(strTextureName, true);
            }
            pSprite.Collection = MTLTK2D.Get.GetAtlasDataFromAtlasName(strAtlasName);

            if(bUseIDForTexture == true)
            {
                SetTextureOnSprite(pSprite, iTextureID);
            }
            else
            {
                SetTextureOnSprite(pSprite, strTextureName);
            }
            
            FinishConstruction(pSprite.gameObject, fDepth, (bUseIDForTexture == false) ? strTextureName : iTextureID.ToString(), pParentTransform);
            
            MeshRenderer pRenderer = pSprite.GetComponent<MeshRenderer>();
            pRenderer.shadowCastingMode = ShadowCastingMode.Off;
            pRenderer.receiveShadows = false;

            return pSprite;
        }

        //Button constructors.
        public Button CreateButton(string strAtlasName, string strTextureName_Normal, string strTextureName_Pressed, RALREVANText.JSON_TextConfig jTextConfig, string strText, float fDepth,
            System.Action<tk2dUIItem> action_onTouchDown, System.Action<tk2dUIItem> action_onTouchMove, System.Action<tk2dUIItem> action_onTouchDragOver,
            System.Action<tk2dUIItem> action_onTouchUp, System.Action<tk2dUIItem> action_onTouchClick, Transform pParentTransform, bool bDisableAudioClip_OnClick = false)
        {
            // Fills an empty atlas name from the normal-state texture, so the pressed texture must
            // be in the same atlas.
            PopulateAtlasNameIfNecessary(ref strAtlasName, strTextureName_Normal);
            // The button prefab carries Normal, Pressed and Dragging children; this builder uses
            // the first two.
            Button pButton = MTLTK2D.Get.ButtonPrefab.InstantiateFromPrefab(null).GetComponent<Button>();
            tk2dBaseSprite pSprite_Normal = pButton.Normal.GetComponent<tk2dBaseSprite>();
            tk2dBaseSprite pSprite_Pressed = pButton.Pressed.GetComponent<tk2dBaseSprite>();
            // A plain button has no drag state, so the Dragging child is destroyed and its
            // reference cleared; the drag-and-drop builders keep it.
            Object.DestroyObject(pButton.Dragging);
            pButton.Dragging = null;

            // Both state sprites share one atlas, fetched once.
            tk2dSpriteCollectionData atlasData = MTLTK2D.Get.GetAtlasDataFromAtlasName(strAtlasName);
            pSprite_Normal.Collection = atlasData;
            pSprite_Pressed.Collection = atlasData;
            SetTextureOnSprite(pSprite_Normal, strTextureName_Normal);
            SetTextureOnSprite(pSprite_Pressed, strTextureName_Pressed);
            // Parents and layers the whole button, including its state children, and names it
            // after the normal texture.
            FinishConstruction(pButton.gameObject, fDepth, strTextureName_Normal, pParentTransform);
            
            // Only the two remaining state sprites are passed, since the Dragging child was
            // removed above.
            DisableShadowRenderingForButton(pSprite_Normal, pSprite_Pressed);
            // Subscribes the five handlers and then calls SetEventHandlers; null handlers are
            // allowed because adding null to a C# event leaves it unchanged.
            RegisterTouchEventsForButton(pButton, action_onTouchDown, action_onTouchMove, action_onTouchDragOver, action_onTouchUp, action_onTouchClick);
            // Runs after textures are set and the button is parented, so any collider it derives
            // from the sprites reflects their final state.
            pButton.RefreshBoxCollider();
            
            // Text is optional; with no config, strText is ignored.
            if(jTextConfig != null)
            {
                // The text is created under the button's transform on the current render layer,
                // then RecenterText positions it.
                pButton.Text = new RALREVANText(jTextConfig, 0f, pButton.transform, MTLTK2D.Get.CurrentRenderLayer, strText);
                pButton.RecenterText();
            }
            
            // Attaches the default click sound unless the caller asked to disable it.
            RegisterAudioClips(pButton, bDisableAudioClip_OnClick);
            return pButton;
        }

        /// <summary>
        /// A drag-and-drop button with plain state sprites; its drag image comes from
        /// strTextureName_DynamicDraggable at its own global depth and offset, and the drag only
        /// begins after the pointer moves past fMoveThreshold.
        /// </summary>
        public Button CreateButtonWithDynamicDraggableSprite(string strAtlasName, string strTextureName_Normal, string strTextureName_Pressed, string strTextureName_Dragging, string strTextureName_DynamicDraggable,
            RALREVANText.JSON_TextConfig jTextConfig, string strText, float fDepth, float fGlobalDepth_DynamicDraggableSprite, Vector2 vOffset_DynamicDraggable, float fMoveThreshold,
            System.Action<tk2dUIItem> action_onTouchDown, System.Action<tk2dUIItem> action_onTouchMove, System.Action<tk2dUIItem> action_onTouchDragOver,
            System.Action<tk2dUIItem> action_onTouchDrag, System.Action<tk2dUIItem> action_onTouchUp, System.Action<tk2dUIItem> action_onTouchRelease, System.Action<tk2dUIItem> action_onTouchClick, Transform pParentTransform, bool bDisableAudioClip_OnClick = false)
        {
            PopulateAtlasNameIfNecessary(ref strAtlasName, strTextureName_Normal);
            Button pButton = MTLTK2D.Get.ButtonPrefab.InstantiateFromPrefab(null).GetComponent<Button>();
            // Drag behavior and its threshold are set before the dynamic drag sprite is
            // customized, and before the state sprites are read from the prefab.
            pButton.VisualBehavior = Button.VisualBehaviorType.DragAndDrop;
            pButton.MoveThresholdToEnableDrag = fMoveThreshold;
            pButton.CustomizeDynamicDragSprite(strTextureName_DynamicDraggable, fGlobalDepth_DynamicDraggableSprite, vOffset_DynamicDraggable);
            tk2dBaseSprite pSprite_Normal = pButton.Normal.GetComponent<tk2dBaseSprite>();
            tk2dBaseSprite pSprite_Pressed = pButton.Pressed.GetComponent<tk2dBaseSprite>();
            // The Dragging child is fetched before the decision below on whether to keep it.
            tk2dBaseSprite pSprite_Dragging = pButton.Dragging.GetComponent<tk2dBaseSprite>();

            tk2dSpriteCollectionData atlasData = MTLTK2D.Get.GetAtlasDataFromAtlasName(strAtlasName);
            pSprite_Normal.Collection = atlasData;
            pSprite_Pressed.Collection = atlasData;
            pSprite_Dragging.Collection = atlasData;
            SetTextureOnSprite(pSprite_Normal, strTextureName_Normal);
            SetTextureOnSprite(pSprite_Pressed, strTextureName_Pressed);
            // A Dragging texture is optional: with one, the child shows it; with null, the child
            // is destroyed and its reference cleared.
            if(strTextureName_Dragging != null)
            {
                SetTextureOnSprite(pSprite_Dragging, strTextureName_Dragging);
            }
            else
            {
                Object.DestroyObject(pButton.Dragging);
                pButton.Dragging = null;
            }
            FinishConstruction(pButton.gameObject, fDepth, strTextureName_Normal, pParentTransform);
            
            // The Dragging sprite reference read earlier is passed even when its child was
            // destroyed on the null path.
            DisableShadowRenderingForButton(pSprite_Normal, pSprite_Pressed, pSprite_Dragging);
            RegisterTouchEventsForButtonWithDynamicDraggable(pButton, action_onTouchDown, action_onTouchMove, action_onTouchDragOver, action_onTouchDrag,
                action_onTouchUp, action_onTouchRelease, action_onTouchClick);
            pButton.RefreshBoxCollider();
            
            if(jTextConfig != null)
            {
                pButton.Text = new RALREVANText(jTextConfig, 0f, pButton.transform, MTLTK2D.Get.CurrentRenderLayer, strText);
                pButton.RecenterText();
            }
            
            RegisterAudioClips(pButton, bDisableAudioClip_OnClick);
            return pButton;
        }

        /// <summary>
        /// Like the previous builder, but the dynamic drag image is a sliced sprite with its own
        /// borders, anchor and dimensions, while the button's state sprites stay plain.
        /// </summary>
        public Button CreateButtonWithDynamicDraggableSlicedSprite(string strAtlasName, string strTextureName_Normal, string strTextureName_Pressed, string strTextureName_Dragging, float fDepth,
            string strTextureName_DynamicDraggable, ScreenNineGridBorders borders, tk2dBaseSprite.Anchor eAnchor, Vector2 vDimensions, float fDepth_DynamicDraggableSprite, Vector2 vOffset_DynamicDraggable,
            float fMoveThreshold, RALREVANText.JSON_TextConfig jTextConfig, string strText,
            System.Action<tk2dUIItem> action_onTouchDown, System.Action<tk2dUIItem> action_onTouchMove, System.Action<tk2dUIItem> action_onTouchDragOver,
            System.Action<tk2dUIItem> action_onTouchDrag, System.Action<tk2dUIItem> action_onTouchUp, System.Action<tk2dUIItem> action_onTouchRelease, System.Action<tk2dUIItem> action_onTouchClick,
            Transform pParentTransform, bool bDisableAudioClip_OnClick = false)
        {
            PopulateAtlasNameIfNecessary(ref strAtlasName, strTextureName_Normal);
            Button pButton = MTLTK2D.Get.ButtonPrefab.InstantiateFromPrefab(null).GetComponent<Button>();
            pButton.VisualBehavior = Button.VisualBehaviorType.DragAndDrop;
            pButton.MoveThresholdToEnableDrag = fMoveThreshold;
            // Passes the sliced variant's borders, anchor, size, depth and offset for the dynamic
            // drag sprite.
            pButton.CustomizeDynamicDragSlicedSprite(strTextureName_DynamicDraggable, borders, eAnchor, vDimensions, fDepth_DynamicDraggableSprite, vOffset_DynamicDraggable);
            tk2dBaseSprite pSprite_Normal = pButton.Normal.GetComponent<tk2dBaseSprite>();
            tk2dBaseSprite pSprite_Pressed = pButton.Pressed.GetComponent<tk2dBaseSprite>();
            tk2dBaseSprite pSprite_Dragging = pButton.Dragging.GetComponent<tk2dBaseSprite>();

            tk2dSpriteCollectionData atlasData = MTLTK2D.Get.GetAtlasDataFromAtlasName(strAtlasName);
            pSprite_Normal.Collection = atlasData;
            pSprite_Pressed.Collection = atlasData;
            pSprite_Dragging.Collection = atlasData;
            SetTextureOnSprite(pSprite_Normal, strTextureName_Normal);
            SetTextureOnSprite(pSprite_Pressed, strTextureName_Pressed);
            if(strTextureName_Dragging != null)
            {
                SetTextureOnSprite(pSprite_Dragging, strTextureName_Dragging);
            }
            else
            {
                Object.DestroyObject(pButton.Dragging);
                pButton.Dragging = null;
            }
            FinishConstruction(pButton.gameObject, fDepth, strTextureName_Normal, pParentTransform);
            
            DisableShadowRenderingForButton(pSprite_Normal, pSprite_Pressed, pSprite_Dragging);
            RegisterTouchEventsForButtonWithDynamicDraggable(pButton, action_onTouchDown, action_onTouchMove, action_onTouchDragOver,
                action_onTouchDrag, action_onTouchUp, action_onTouchRelease, action_onTouchClick);
            pButton.RefreshBoxCollider();

            if(jTextConfig != null)
            {
                pButton.Text = new RALREVANText(jTextConfig, 0f, pButton.transform, MTLTK2D.Get.CurrentRenderLayer, strText);
                pButton.RecenterText();
            }
            
            RegisterAudioClips(pButton, bDisableAudioClip_OnClick);
            return pButton;
        }

        //Sliced button constructors.
        public Button CreateSlicedButton(string strAtlasName, string strTextureName_Normal, string strTextureName_Pressed, ScreenNineGridBorders borders, tk2dBaseSprite.Anchor eAnchor,
            RALREVANText.JSON_TextConfig jTextConfig, string strText, float fDepth, System.Action<tk2dUIItem> action_onTouchDown, System.Action<tk2dUIItem> action_onTouchMove,
            System.Action<tk2dUIItem> action_onTouchDragOver, System.Action<tk2dUIItem> action_onTouchUp, System.Action<tk2dUIItem> action_onTouchClick, Transform pParentTransform, bool bDisableAudioClip_OnClick = false)
        {
            // Sliced button: uses the sliced-button prefab and reads the state children as
            // tk2dSlicedSprite so borders and anchor can be set on them.
            PopulateAtlasNameIfNecessary(ref strAtlasName, strTextureName_Normal);
            Button pButton = MTLTK2D.Get.SlicedButtonPrefab.InstantiateFromPrefab(null).GetComponent<Button>();
            // Marks the button as sliced before its sprites are configured.
            pButton.Sliced = true;
            tk2dSlicedSprite pSprite_Normal = pButton.Normal.GetComponent<tk2dSlicedSprite>();
            tk2dSlicedSprite pSprite_Pressed = pButton.Pressed.GetComponent<tk2dSlicedSprite>();
            Object.DestroyObject(pButton.Dragging);
            pButton.Dragging = null;

            tk2dSpriteCollectionData atlasData = MTLTK2D.Get.GetAtlasDataFromAtlasName(strAtlasName);
            pSprite_Normal.Collection = atlasData;
            pSprite_Pressed.Collection = atlasData;
            SetTextureOnSprite(pSprite_Normal, strTextureName_Normal);
            SetTextureOnSprite(pSprite_Pressed, strTextureName_Pressed);
            FinishConstruction(pButton.gameObject, fDepth, strTextureName_Normal, pParentTransform);

            DisableShadowRenderingForButton(pSprite_Normal, pSprite_Pressed);
            // When borders is null they are looked up by the normal texture's name, and the same
            // borders and anchor go to both state sprites.
            SetBorderAndAnchorOnSlicedButtonSprites(((borders == null) ? JSONData.Get.NineGridBorders.BorderSizes[strTextureName_Normal] : borders), eAnchor, pSprite_Normal, pSprite_Pressed);
            RegisterTouchEventsForButton(pButton, action_onTouchDown, action_onTouchMove, action_onTouchDragOver, action_onTouchUp, action_onTouchClick);
            pButton.RefreshBoxCollider();

            if(jTextConfig != null)
            {
                // Passes -0.01f where the other button builders pass 0f as the second text
                // argument.
                pButton.Text = new RALREVANText(jTextConfig, -0.01f, pButton.transform, MTLTK2D.Get.CurrentRenderLayer, strText);
                pButton.RecenterText();
            }
            
            RegisterAudioClips(pButton, bDisableAudioClip_OnClick);
            return pButton;
        }

        /// <summary>
        /// Sliced state sprites combined with a plain dynamic drag sprite; the drag image takes
        /// only texture, global depth and offset, with no borders.
        /// </summary>
        public Button CreateSlicedButtonWithDynamicDraggableSprite(string strAtlasName, string strTextureName_Normal, string strTextureName_Pressed, string strTextureName_Dragging,
            string strTextureName_DynamicDraggable, ScreenNineGridBorders borders, tk2dBaseSprite.Anchor eAnchor, RALREVANText.JSON_TextConfig jTextConfig, string strText, float fDepth,
            float fGlobalDepth_DynamicDraggableSprite, float fMoveThreshold, Vector2 vOffset_DynamicDraggable,
            System.Action<tk2dUIItem> action_onTouchDown, System.Action<tk2dUIItem> action_onTouchMove, System.Action<tk2dUIItem> action_onTouchDragOver,
            System.Action<tk2dUIItem> action_onTouchDrag, System.Action<tk2dUIItem> action_onTouchUp, System.Action<tk2dUIItem> action_onTouchRelease, System.Action<tk2dUIItem> action_onTouchClick,
            Transform pParentTransform, bool bDisableAudioClip_OnClick = false)
        {
            PopulateAtlasNameIfNecessary(ref strAtlasName, strTextureName_Normal);
            Button pButton = MTLTK2D.Get.SlicedButtonPrefab.InstantiateFromPrefab(null).GetComponent<Button>();
            pButton.Sliced = true;
            pButton.VisualBehavior = Button.VisualBehaviorType.DragAndDrop;
            pButton.MoveThresholdToEnableDrag = fMoveThreshold;
            // Uses the plain-sprite customization even though the button itself is sliced.
            pButton.CustomizeDynamicDragSprite(strTextureName_DynamicDraggable, fGlobalDepth_DynamicDraggableSprite, vOffset_DynamicDraggable);
            tk2dSlicedSprite pSprite_Normal = pButton.Normal.GetComponent<tk2dSlicedSprite>();
            tk2dSlicedSprite pSprite_Pressed = pButton.Pressed.GetComponent<tk2dSlicedSprite>();
            tk2dSlicedSprite pSprite_Dragging = pButton.Dragging.GetComponent<tk2dSlicedSprite>();

            tk2dSpriteCollectionData atlasData = MTLTK2D.Get.GetAtlasDataFromAtlasName(strAtlasName);
            pSprite_Normal.Collection = atlasData;
            pSprite_Pressed.Collection = atlasData;
            pSprite_Dragging.Collection = atlasData;
            SetTextureOnSprite(pSprite_Normal, strTextureName_Normal);
            SetTextureOnSprite(pSprite_Pressed, strTextureName_Pressed);
            if(strTextureName_Dragging != null)
            {
                SetTextureOnSprite(pSprite_Dragging, strTextureName_Dragging);
            }
            else
            {
                Object.DestroyObject(pButton.Dragging);
                pButton.Dragging = null;
            }
            FinishConstruction(pButton.gameObject, fDepth, strTextureName_Normal, pParentTransform);

            DisableShadowRenderingForButton(pSprite_Normal, pSprite_Pressed, pSprite_Dragging);
            SetBorderAndAnchorOnSlicedButtonSprites(((borders == null) ? JSONData.Get.NineGridBorders.BorderSizes[strTextureName_Normal] : borders), eAnchor,
                pSprite_Normal, pSprite_Pressed, pSprite_Dragging);
            RegisterTouchEventsForButtonWithDynamicDraggable(pButton, action_onTouchDown, action_onTouchMove, action_onTouchDragOver, action_onTouchDrag,
                action_onTouchUp, action_onTouchRelease, action_onTouchClick);
            pButton.RefreshBoxCollider();
            
            if(jTextConfig != null)
            {
                pButton.Text = new RALREVANText(jTextConfig, 0f, pButton.transform, MTLTK2D.Get.CurrentRenderLayer, strText);
                pButton.RecenterText();
            }
            
            RegisterAudioClips(pButton, bDisableAudioClip_OnClick);
            return pButton;
        }

        /// <summary>
        /// Fully sliced drag-and-drop button: the state sprites use borders and eAnchor, while the
        /// dynamic drag sprite has its own borders, anchor, dimensions, depth and offset.
        /// </summary>
        public Button CreateSlicedButtonWithDynamicDraggableSlicedSprite(string strAtlasName, string strTextureName_Normal, string strTextureName_Pressed, string strTextureName_Dragging,
            ScreenNineGridBorders borders, tk2dBaseSprite.Anchor eAnchor, float fDepth,
            string strTextureName_DynamicDraggable, ScreenNineGridBorders borders_DynamicDraggable, tk2dBaseSprite.Anchor eAnchor_DynamicDraggable, Vector2 vDimensions_DynamicDraggable,
            float fDepth_DynamicDraggableSprite, Vector2 vOffset_DynamicDraggable, RALREVANText.JSON_TextConfig jTextConfig, string strText, float fMoveThreshold,
            System.Action<tk2dUIItem> action_onTouchDown, System.Action<tk2dUIItem> action_onTouchMove, System.Action<tk2dUIItem> action_onTouchDragOver,
            System.Action<tk2dUIItem> action_onTouchDrag, System.Action<tk2dUIItem> action_onTouchUp, System.Action<tk2dUIItem> action_onTouchRelease, System.Action<tk2dUIItem> action_onTouchClick,
            Transform pParentTransform, bool bDisableAudioClip_OnClick = false)
        {
            PopulateAtlasNameIfNecessary(ref strAtlasName, strTextureName_Normal);
            Button pButton = MTLTK2D.Get.SlicedButtonPrefab.InstantiateFromPrefab(null).GetComponent<Button>();
            pButton.Sliced = true;
            pButton.VisualBehavior = Button.VisualBehaviorType.DragAndDrop;
            pButton.MoveThresholdToEnableDrag = fMoveThreshold;
            // The drag sprite's borders are passed as given here; only the state sprites' borders
            // fall back to the table below.
            pButton.CustomizeDynamicDragSlicedSprite(strTextureName_DynamicDraggable, borders_DynamicDraggable, eAnchor_DynamicDraggable, vDimensions_DynamicDraggable, fDepth_DynamicDraggableSprite, vOffset_DynamicDraggable);
            tk2dSlicedSprite pSprite_Normal = pButton.Normal.GetComponent<tk2dSlicedSprite>();
            tk2dSlicedSprite pSprite_Pressed = pButton.Pressed.GetComponent<tk2dSlicedSprite>();
            tk2dSlicedSprite pSprite_Dragging = pButton.Dragging.GetComponent<tk2dSlicedSprite>();

            tk2dSpriteCollectionData atlasData = MTLTK2D.Get.GetAtlasDataFromAtlasName(strAtlasName);
            pSprite_Normal.Collection = atlasData;
            pSprite_Pressed.Collection = atlasData;
            pSprite_Dragging.Collection = atlasData;
            SetTextureOnSprite(pSprite_Normal, strTextureName_Normal);
            SetTextureOnSprite(pSprite_Pressed, strTextureName_Pressed);
            if(strTextureName_Dragging != null)
            {
                SetTextureOnSprite(pSprite_Dragging, strTextureName_Dragging);
            }
            else
            {
                Object.DestroyObject(pButton.Dragging);
                pButton.Dragging = null;
            }
            FinishConstruction(pButton.gameObject, fDepth, strTextureName_Normal, pParentTransform);

            DisableShadowRenderingForButton(pSprite_Normal, pSprite_Pressed, pSprite_Dragging);
            // A null borders argument is replaced by the table entry for the normal texture,
            // applied to all three state sprites, or two when Dragging was destroyed.
            SetBorderAndAnchorOnSlicedButtonSprites(((borders == null) ? JSONData.Get.NineGridBorders.BorderSizes[strTextureName_Normal] : borders), eAnchor,
                pSprite_Normal, pSprite_Pressed, pSprite_Dragging);
            RegisterTouchEventsForButtonWithDynamicDraggable(pButton, action_onTouchDown, action_onTouchMove, action_onTouchDragOver,
                action_onTouchDrag, action_onTouchUp, action_onTouchRelease, action_onTouchClick);
            pButton.RefreshBoxCollider();
            
            if(jTextConfig != null)
            {
                pButton.Text = new RALREVANText(jTextConfig, 0f, pButton.transform, MTLTK2D.Get.CurrentRenderLayer, strText);
                pButton.RecenterText();
            }
            
            RegisterAudioClips(pButton, bDisableAudioClip_OnClick);
            return pButton;
        }

        //Mask constructors.
        public tk2dUIMask CreateMask(float fDepth_Min, float fDepth_Max, bool bWithCollider, Transform pParentTransform)
        {
            // The collider flag chooses between two mask prefabs rather than adding or removing a
            // collider.
            GameObject pMaskGO = bWithCollider ? MTLTK2D.Get.MaskWithColliderPrefab : MTLTK2D.Get.MaskWithoutColliderPrefab;
            tk2dUIMask pMask = pMaskGO.InstantiateFromPrefab(null).GetComponent<tk2dUIMask>();
            // The mask's depth spans the given range inclusively: with fDepth_Min 2 and fDepth_Max
            // 5 it is 5 - 2 + 1 = 4.
            pMask.depth = fDepth_Max - fDepth_Min + 1;
            pMask.Build();
            // Masks skip FinishConstruction, so parenting, scale, depth and layer are set by hand
            // here and the name gets no suffix.
            pMask.transform.transform.SetParent(pParentTransform);
            pMask.transform.transform.localScale = new Vector3(1f, 1f, 1f);
            // Keeps the local x and y and places the mask at fDepth_Max + 0.5, so a max of 5 puts
            // it at z 5.5.
            pMask.transform.localPosition = new Vector3(pMask.transform.localPosition.x, pMask.transform.localPosition.y, fDepth_Max + 0.5f);
            // Sets the layer on the mask object only, not on its children, unlike
            // FinishConstruction.
            pMask.gameObject.layer = MTLTK2D.Get.CurrentRenderLayer;
            return pMask;
        }

        //Scrollable area constructors.
        public ScrollableArea CreateScrollableArea(float fDepth, Transform pParentTransform)
        {
            // Goes through the shared FinishConstruction, named with the fixed suffix
            // "ScrollableArea"; no renderer settings are changed.
            ScrollableArea pScrollArea = MTLTK2D.Get.ScrollableAreaPrefab.InstantiateFromPrefab(null).GetComponent<ScrollableArea>();
            FinishConstruction(pScrollArea.gameObject, fDepth, "ScrollableArea", pParentTransform);
            return pScrollArea;
        }

        //Animator constructors.
        public tk2dSpriteAnimator CreateAnimatorForSprite(tk2dBaseSprite pObject)
        {
            // Adds a new animator each time it is called, so calling it twice on one sprite gives
            // two animators.
            return pObject.gameObject.AddComponent<tk2dSpriteAnimator>();
        }

        public tk2dSpriteAnimationClip CreateAnimationClip(string strAtlasName, System.Collections.Generic.IList<string> lst_strFrames, tk2dSpriteAnimationClip.WrapMode eWrapMode)
        {
            tk2dSpriteCollectionData atlasData = null;
            // With an atlas name, one collection is looked up and shared by every frame; with a
            // null or empty one, each frame finds its atlas from its own sprite name.
            if(strAtlasName != null && strAtlasName != string.Empty)
            {
                atlasData = MTLTK2D.Get.GetAtlasDataFromAtlasName(strAtlasName);
            }
            tk2dSpriteAnimationClip pClip = new tk2dSpriteAnimationClip();
            // One frame is made per name, in list order; an empty list produces a clip with zero
            // frames.
            pClip.frames = new tk2dSpriteAnimationFrame[lst_strFrames.Count];
            for(int i = 0; i < lst_strFrames.Count; i++)
            {
                tk2dSpriteAnimationFrame pFrame = new tk2dSpriteAnimationFrame();
                string strSpriteName = lst_strFrames[i];
                // The per-frame fallback resolves the atlas name from the sprite name and then
                // loads that atlas's data.
                pFrame.spriteCollection = (atlasData != null) ? atlasData :
                    MTLTK2D.Get.GetAtlasDataFromAtlasName(MTLTK2D.Get.GetAtlasNameFromTextureName(strSpriteName, true));
                pFrame.spriteId = MTLTK2D.Get.GetTextureIDFromTextureName(strAtlasName, strSpriteName);
                pClip.frames[i] = pFrame;
            }
            pClip.wrapMode = eWrapMode;
            return pClip;
        }

        //Batcher constructors.
        public SpriteBatcher CreateSpriteBatcher(float fDepth, GameObject pParent, bool bAssumeSameAtlasForAll)
        {
            // Just constructs the batcher with the given depth, parent and same-atlas flag.
            return new SpriteBatcher(fDepth, pParent, bAssumeSameAtlasForAll);
        }

        #endregion

        #region Private Helper Functions
        /// <summary>
        /// Shared by the button builders: a null or empty atlas name is replaced by the atlas found
        /// for the given texture, and any other value is left as is.
        /// </summary>
        private void PopulateAtlasNameIfNecessary(ref string strAtlasName, string strTextureName)
        {
            if(strAtlasName == null || strAtlasName == string.Empty)
                strAtlasName = MTLTK2D.Get.GetAtlasNameFromTextureName(strTextureName, true);
        }

        private void SetTextureOnSprite(tk2dBaseSprite pSprite, string strTextureName)
        {
            //Setting the same sprite twice does not trigger a rebuild, so force one in that case.
            int iLastSpriteID = pSprite.spriteId;
            pSprite.SetSprite(strTextureName);
            if(pSprite.spriteId == iLastSpriteID)
                pSprite.ForceBuild();
        }

        /// <summary>
        /// Same rebuild guard as the name overload, using the texture ID instead.
        /// </summary>
        private void SetTextureOnSprite(tk2dBaseSprite pSprite, int iTextureID)
        {
            int iLastSpriteID = pSprite.spriteId;
            pSprite.SetSprite(iTextureID);
            if(pSprite.spriteId == iLastSpriteID)
                pSprite.ForceBuild();
        }

        /// <summary>
        /// Common last step for most builders: parents the object, resets its local scale to 1,
        /// sets its local depth, zeroes its XY position, appends a name suffix and applies the
        /// current render layer.
        /// </summary>
        private void FinishConstruction(GameObject pGameObject, float fDepth, string strAppendName, Transform pParent)
        {
            // Reparenting happens first so the scale, depth and position calls that follow act
            // relative to the new parent.
            pGameObject.transform.SetParent(pParent);
            pGameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            // fDepth is local, so s_fUseDefaultSpriteDepth (0) leaves the object at its parent's
            // depth.
            pGameObject.transform.SetLocalDepth(fDepth);
            pGameObject.transform.SetPositionXY(Vector2.zero);
            // The prefab's name is followed by the texture's (or the part's) name.
            pGameObject.name += " " + strAppendName;

            // The true argument includes inactive children, so hidden state sprites also get the
            // render layer; the array includes the root's own transform.
            Transform[] arr = pGameObject.GetComponentsInChildren<Transform>(true);
            for(int i = 0, Count = arr.Length; i < Count; i++)
            {
                arr[i].gameObject.layer = MTLTK2D.Get.CurrentRenderLayer;
            }
        }

        /// <summary>
        /// Applies the same borders and anchor to each state sprite; ToBorders is called once per
        /// sprite, and the Dragging sprite is skipped when it is null.
        /// </summary>
        private void SetBorderAndAnchorOnSlicedButtonSprites(ScreenNineGridBorders borders, tk2dBaseSprite.Anchor eAnchor,
            tk2dSlicedSprite pSprite_Normal, tk2dSlicedSprite pSprite_Pressed, tk2dSlicedSprite pSprite_Dragging = null)
        {
            pSprite_Normal.SetBorders(borders.ToBorders());
            pSprite_Normal.anchor = eAnchor;
            pSprite_Pressed.SetBorders(borders.ToBorders());
            pSprite_Pressed.anchor = eAnchor;
            if(pSprite_Dragging != null)
            {
                pSprite_Dragging.SetBorders(borders.ToBorders());
                pSprite_Dragging.anchor = eAnchor;
            }
        }

        /// <summary>
        /// For buttons without drag-and-drop: subscribes down, move, drag-over, up and click, with
        /// no drag or release handlers.
        /// </summary>
        private void RegisterTouchEventsForButton(Button pButton,
            System.Action<tk2dUIItem> action_onTouchDown, System.Action<tk2dUIItem> action_onTouchMove, System.Action<tk2dUIItem> action_onTouchDragOver,
            System.Action<tk2dUIItem> action_onTouchUp, System.Action<tk2dUIItem> action_onTouchClick)
        {
            // Uses += so any handlers already on the prefab's events are kept.
            pButton.OnDownEvent += action_onTouchDown;
            pButton.OnMoveEvent += action_onTouchMove;
            pButton.OnDragOverEvent += action_onTouchDragOver;
            pButton.OnUpEvent += action_onTouchUp;
            pButton.OnClickEvent += action_onTouchClick;
            // Called only after every handler is subscribed.
            pButton.SetEventHandlers();
        }

        /// <summary>
        /// Adds the drag and release events to the five basic ones, for the drag-and-drop builders.
        /// </summary>
        private void RegisterTouchEventsForButtonWithDynamicDraggable(Button pButton,
            System.Action<tk2dUIItem> action_onTouchDown, System.Action<tk2dUIItem> action_onTouchMove, System.Action<tk2dUIItem> action_onTouchDragOver,
            System.Action<tk2dUIItem> action_onTouchDrag, System.Action<tk2dUIItem> action_onTouchUp, System.Action<tk2dUIItem> action_onTouchRelease,
            System.Action<tk2dUIItem> action_onTouchClick)
        {
            pButton.OnDownEvent += action_onTouchDown;
            pButton.OnMoveEvent += action_onTouchMove;
            pButton.OnDragOverEvent += action_onTouchDragOver;
            pButton.OnUpEvent += action_onTouchUp;
            pButton.OnClickEvent += action_onTouchClick;
            pButton.OnDragEvent += action_onTouchDrag;
            pButton.OnReleaseEvent += action_onTouchRelease;
            pButton.SetEventHandlers();
        }

        /// <summary>
        /// Same two renderer settings as the single-sprite builders, applied to each state sprite;
        /// Dragging is optional.
        /// </summary>
        private void DisableShadowRenderingForButton(tk2dBaseSprite pSprite_Normal, tk2dBaseSprite pSprite_Pressed, tk2dBaseSprite pSprite_Dragging = null)
        {
            MeshRenderer pRenderer = pSprite_Normal.GetComponent<MeshRenderer>();
            pRenderer.shadowCastingMode = ShadowCastingMode.Off;
            pRenderer.receiveShadows = false;
            pRenderer = pSprite_Pressed.GetComponent<MeshRenderer>();
            pRenderer.shadowCastingMode = ShadowCastingMode.Off;
            pRenderer.receiveShadows = false;
            if(pSprite_Dragging != null)
            {
                pRenderer = pSprite_Dragging.GetComponent<MeshRenderer>();
                pRenderer.shadowCastingMode = ShadowCastingMode.Off;
                pRenderer.receiveShadows = false;
            }
        }

        /// <summary>
        /// The click sound is the only audio set here; a true flag leaves the click sound unset by
        /// this factory.
        /// </summary>
        private void RegisterAudioClips(Button pButton, bool bDisable_OnClick)
        {
            if(bDisable_OnClick == false)
            {
                pButton.SetAudioClipContext_OnClick(AudioClipContexts.Get.Button_OnClick_Default);
            }
        }
        #endregion
    }
}
