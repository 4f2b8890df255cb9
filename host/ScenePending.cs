// The scene's components whose classes are still on src/pending.txt: Host.csproj leaves this file
// out of the build until they compile.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static partial class Scene
    {
        static partial void BuildPending(GameObject pEngineObject, Camera pCamera)
        {
            Serialized(pEngineObject.AddComponent<RALREVAN.RALREVANEngine>());

            Game.AppFlow pAppFlow = Serialized(pEngineObject.AddComponent<Game.AppFlow>());
            pAppFlow.DebugOptions_Base = DebugOptionsPrefab<RALREVAN.DebugOptions>("DebugOptions_Base");
            // The asset bundles are read from the project's folder (src/Resources/AssetBundles/<compression>/),
            // through the override the base switches offer for an asset server of one's own.
            pAppFlow.DebugOptions_Base.GetComponent<RALREVAN.DebugOptions>().AssetBundleServerOverride =
                new System.Uri(System.IO.Path.Combine(HostLoop.ResourcesRoot, "AssetBundles", "DXT") + "/").AbsoluteUri;
            // No device reports a store country here (Device.GetCountryCode has only Android's):
            // the split region is set as in the editor, and the split config falls back to its default.
            pAppFlow.DebugOptions_Base.GetComponent<RALREVAN.DebugOptions>().SplitRegionOverride = "US";
            pAppFlow.DebugOptions_TK2D = DebugOptionsPrefab<RALREVAN.TK2D.DebugOptions>("DebugOptions_TK2D");
            pAppFlow.DebugOptions_Game = DebugOptionsPrefab<Game.DebugOptions>("DebugOptions_Game");
            pAppFlow.DebugOptions_Monopoly = DebugOptionsPrefab<Dalvatia.DebugOptions>("DebugOptions_Monopoly");

            RALREVAN.InspectorTuning pInspectorTuning = Serialized(pEngineObject.AddComponent<RALREVAN.InspectorTuning>());
            RALREVAN.InspectorTuning.Tuning_CharacterDialog pDialogs = pInspectorTuning.CharacterDialogs;
            pDialogs.Curve_SlideIn = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
            pDialogs.Curve_SlideOut = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
            pDialogs.Curve_ScaleIn = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
            pDialogs.Curve_ScaleOut = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
            pDialogs.Time_SlideIn = pDialogs.Time_SlideOut = pDialogs.Time_ScaleIn = pDialogs.Time_ScaleOut = 0.25f;
            pDialogs.Speed_NormalText = 40.0f;
            pDialogs.Speed_HurriedText = 400.0f;
            // The curves named by the code and by the menu configs: a bounce that settles at 1.
            foreach (string strContext in new[] { "Bounce", "Building_DecalSelect_InitialBounce", "PersonView_BounceOut", "InventoryPopup_IconBounce" })
            {
                pInspectorTuning.Curves.Add(new RALREVAN.InspectorTuning.ContextAndCurve
                {
                    Context = strContext,
                    Curve = new AnimationCurve(new Keyframe(0.0f, 1.0f), new Keyframe(0.5f, 1.2f), new Keyframe(1.0f, 1.0f))
                });
            }

            Serialized(pEngineObject.AddComponent<RALREVAN.AudioData_Base>());
            Serialized(pEngineObject.AddComponent<RALREVAN.WB.AudioData_WB>());
            Serialized(pEngineObject.AddComponent<Game.AudioData_Game>());
            Serialized(pEngineObject.AddComponent<Dalvatia.AudioData_Monopoly>());

            // The 2D Toolkit root: the menus hang under it; its prefabs, configuration, cameras and fonts.
            GameObject pTK2DObject = new GameObject("TK2D");
            RALREVAN.TK2D.MTLTK2D pMTLTK2D = Serialized(pTK2DObject.AddComponent<RALREVAN.TK2D.MTLTK2D>());
            SetField(pMTLTK2D, "m_SpritePrefab", Prefab<tk2dSprite>("Sprite"));
            SetField(pMTLTK2D, "m_SlicedSpritePrefab", Prefab<tk2dSlicedSprite>("SlicedSprite"));
            SetField(pMTLTK2D, "m_ClippedSpritePrefab", Prefab<tk2dClippedSprite>("ClippedSprite"));
            GameObject pSpriteFromTexture = Prefab<tk2dSprite>("SpriteFromTexture");
            pSpriteFromTexture.AddComponent<tk2dSpriteFromTexture>();
            SetField(pMTLTK2D, "m_SpriteFromTexturePrefab", pSpriteFromTexture);
            SetField(pMTLTK2D, "m_ButtonPrefab", ButtonPrefab<tk2dSprite>("Button", false));
            SetField(pMTLTK2D, "m_SlicedButtonPrefab", ButtonPrefab<tk2dSlicedSprite>("SlicedButton", true));
            GameObject pMaskWithCollider = Prefab<tk2dUIMask>("MaskWithCollider");
            pMaskWithCollider.AddComponent<BoxCollider>();
            SetField(pMTLTK2D, "m_MaskWithColliderPrefab", pMaskWithCollider);
            SetField(pMTLTK2D, "m_MaskWithoutColliderPrefab", Prefab<tk2dUIMask>("MaskWithoutCollider"));
            SetField(pMTLTK2D, "m_ScrollableAreaPrefab", ScrollableAreaPrefab());

            pMTLTK2D.ConfigurationFile = Text("TK2D/Configuration");
            pMTLTK2D.AtlasConfigFiles.Add(Text("TK2D/AtlasConfig"));
            pMTLTK2D.m_Cameras.Add(pCamera);
            foreach (string strFont in new[] { "Default", "Default_BG" })
            {
                GameObject pFont = HostLoop.CreatePrefab("Font_" + strFont);
                pFont.AddComponent<TMPro.TextMeshPro>().font = PlaceholderFont();
                pMTLTK2D.TMProFonts.Add(new RALREVAN.TK2D.MTLTK2D.TMProFontPrefab { Name = strFont, Prefab = pFont });
            }
        }

        // The fonts' art is a blank placeholder: the printable ASCII characters, each half an em
        // wide, in an em box of 0.8 above and 0.2 below.
        private static TMPro.TMP_FontAsset PlaceholderFont()
        {
            TMPro.TMP_FontAsset pFont = new TMPro.TMP_FontAsset();
            pFont.fontInfo = new TMPro.FaceInfo { PointSize = 1.0f, LineHeight = 1.0f, Ascender = 0.8f, Descender = -0.2f };
            for (int c = ' '; c <= '~'; ++c)
                pFont.characterDictionary[c] = new TMPro.TMP_Glyph { xAdvance = 0.5f };
            return pFont;
        }

        // A button: the root takes the touches, its children show the normal, pressed and dragged looks.
        private static GameObject ButtonPrefab<TSprite>(string strName, bool bSliced) where TSprite : tk2dBaseSprite
        {
            GameObject pPrefab = HostLoop.CreatePrefab(strName);
            pPrefab.AddComponent<tk2dUIItem>();
            pPrefab.AddComponent<BoxCollider>();
            RALREVAN.TK2D.Button pButton = Serialized(pPrefab.AddComponent<RALREVAN.TK2D.Button>());
            pButton.Sliced = bSliced;
            pButton.Normal = Child<TSprite>(pPrefab, "Normal");
            pButton.Pressed = Child<TSprite>(pPrefab, "Pressed");
            pButton.Dragging = Child<TSprite>(pPrefab, "Dragging");
            return pPrefab;
        }

        private static GameObject ScrollableAreaPrefab()
        {
            GameObject pPrefab = HostLoop.CreatePrefab("ScrollableArea");
            pPrefab.AddComponent<BoxCollider>();
            RALREVAN.TK2D.ScrollableArea pArea = Serialized(pPrefab.AddComponent<RALREVAN.TK2D.ScrollableArea>());
            pPrefab.AddComponent<BoxCollider>();
            pArea.contentContainer = new GameObject("Content");
            pArea.contentContainer.transform.SetParent(pPrefab.transform);
            GameObject pBackground = Child<tk2dUIItem>(pPrefab, "Background");
            pBackground.AddComponent<BoxCollider>();
            pArea.backgroundUIItem = pBackground.GetComponent<tk2dUIItem>();
            return pPrefab;
        }

        private static GameObject Child<T>(GameObject pParent, string strName) where T : Component
        {
            GameObject pChild = new GameObject(strName);
            pChild.transform.SetParent(pParent.transform);
            pChild.AddComponent<T>();
            return pChild;
        }
    }
}
