using System;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.TK2D;
using UnityEngine;
using Xunit;

namespace Tests.TK2D
{
    /// <summary>
    /// A menu built from a menu config and a button config in the shape the menus file holds
    /// them shows its button, and pressing the button reaches the menu's click handler.
    /// </summary>
    public class MenuTests
    {
        private const string MenuConfig = @"{
            ""Asset_Background"": ""Panel"",
            ""Pos_TouchInterceptor"": { ""ScreenMap"": { ""Phone"": [0, 0] } },
            ""Size_TouchInterceptor"": { ""ScreenMap"": { ""Phone"": [1280, 720] } },
            ""Pos_Background"": { ""ScreenMap"": { ""Phone"": [340, 160] } },
            ""Size_Background"": { ""ScreenMap"": { ""Phone"": [600, 400] } }
        }";

        private const string ButtonConfig = @"{
            ""Pos"": { ""ScreenMap"": { ""Phone"": [300, 300] } },
            ""Asset_Normal"": ""Button_Normal"",
            ""Asset_Pressed"": ""Button_Pressed""
        }";

        // The atlas, as TexturePacker describes it.
        private const string AtlasData = "n:Panel\nr:0,0,64,64\n~\nn:Button_Normal\nr:64,0,128,48\n~\nn:Button_Pressed\nr:64,48,128,48\n";

        private class Menu_OK : Menu_Base
        {
            public Button Open(JSON_AssetMap_TK2D.JSON_MenuConfig pMenuConfig, JSON_AssetMap_TK2D.JSON_ButtonConfig pButtonConfig, Action<tk2dUIItem> onClick)
            {
                Create("Menu_OK", 10, 50, pMenuConfig);
                Button pButton = CreateButton("Button_OK", pButtonConfig, onClick);
                pButton.DisableAudioClip_OnClick();
                return pButton;
            }
        }

        private class Contexts : AudioClipContexts
        {
            public override int Button_OnClick_Default { get { return 1; } }
            public override int Menu_Open_Default { get { return 2; } }
            public override int Menu_Close_Default { get { return 3; } }
            public override int BonusReward { get { return 4; } }
        }

        [Fact]
        public void PressingAMenuButtonReachesItsClickHandler()
        {
            HostLoop.LoadScene("Menu", () =>
            {
                GameObject pCamera = new GameObject("Main Camera");
                pCamera.tag = "MainCamera";
                pCamera.AddComponent<Camera>().orthographic = true;
                pCamera.AddComponent<tk2dUICamera>();
                new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
                new GameObject("DebugOptions").AddComponent<RALREVAN.DebugOptions>().ScreenResolutionOverrides = new RALREVAN.DebugOptions.ScreenResolutionOverride[0];

                MTLTK2D pMTLTK2D = new GameObject("TK2D").AddComponent<MTLTK2D>();
                SetField(pMTLTK2D, "m_SpritePrefab", SpritePrefab<tk2dSprite>("Sprite"));
                SetField(pMTLTK2D, "m_SlicedSpritePrefab", SpritePrefab<tk2dSlicedSprite>("SlicedSprite"));
                SetField(pMTLTK2D, "m_ButtonPrefab", ButtonPrefab<tk2dSprite>("Button"));
                SetField(pMTLTK2D, "m_SlicedButtonPrefab", ButtonPrefab<tk2dSlicedSprite>("SlicedButton"));
                pMTLTK2D.ConfigurationFile = Resources.Load<TextAsset>("TK2D/Configuration");
                pMTLTK2D.m_Cameras.Add(pCamera.GetComponent<Camera>());
            });
            MTLTK2D.Get.Initialize("English");
            MTLTK2D.Get.LoadSpriteCollectionManually(new TextAsset(AtlasData), null, "Menus");
            new TK2DFactory();
            new MenuManager();
            new Contexts();
            new StandardWidgets().Initialize("Panel", "Panel", new ScreenNineGridBorders(new List<float> { 8f, 8f, 8f, 8f }), null, Color.white, Color.gray, Color.yellow, Color.gray);

            List<tk2dUIItem> lst_pClicked = new List<tk2dUIItem>();
            Button pButton = new Menu_OK().Open(RALREVAN.Util.JSON.DeserializeStringSimple<JSON_AssetMap_TK2D.JSON_MenuConfig>(MenuConfig),
                                                RALREVAN.Util.JSON.DeserializeStringSimple<JSON_AssetMap_TK2D.JSON_ButtonConfig>(ButtonConfig),
                                                lst_pClicked.Add);
            HostLoop.Step(1.0f / 30.0f);

            Assert.True(pButton.Normal.activeInHierarchy);
            Assert.Equal("Button_Normal", pButton.GetNormalSprite().CurrentSprite.name);
            Assert.True(tk2dUIManager.Press(pButton.GetComponent<tk2dUIItem>()));
            Assert.Equal(new[] { pButton.GetComponent<tk2dUIItem>() }, lst_pClicked);
        }

        // The prefabs as the scene holds them: each sprite draws through a mesh renderer, and a
        // button's root takes the touches while its children show the normal, pressed and dragged looks.
        private static GameObject SpritePrefab<TSprite>(string strName) where TSprite : tk2dBaseSprite
        {
            GameObject pPrefab = HostLoop.CreatePrefab(strName);
            pPrefab.AddComponent<MeshRenderer>();
            pPrefab.AddComponent<TSprite>();
            return pPrefab;
        }

        private static GameObject ButtonPrefab<TSprite>(string strName) where TSprite : tk2dBaseSprite
        {
            GameObject pPrefab = HostLoop.CreatePrefab(strName);
            pPrefab.AddComponent<tk2dUIItem>();
            pPrefab.AddComponent<BoxCollider>();
            Button pButton = pPrefab.AddComponent<Button>();
            pButton.Normal = Child<TSprite>(pPrefab, "Normal");
            pButton.Pressed = Child<TSprite>(pPrefab, "Pressed");
            pButton.Dragging = Child<TSprite>(pPrefab, "Dragging");
            return pPrefab;
        }

        private static GameObject Child<TSprite>(GameObject pParent, string strName) where TSprite : tk2dBaseSprite
        {
            GameObject pChild = new GameObject(strName);
            pChild.transform.SetParent(pParent.transform);
            pChild.AddComponent<MeshRenderer>();
            pChild.AddComponent<TSprite>();
            return pChild;
        }

        private static void SetField(object pTarget, string strField, object pValue)
        {
            pTarget.GetType().GetField(strField, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(pTarget, pValue);
        }
    }
}
