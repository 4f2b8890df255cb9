/*
 * Popup about a landmark dependency: a title over a sliced title background, description text, an
 * optional close button and, when a building is given, a GO button. Create destroys previous
 * contents first and keeps the building for OnClick_Go. GO moves the camera to the building,
 * closes the menu, and then runs a coroutine on the engine object that waits for the camera to
 * settle before opening the interaction tool on that building. Closing goes through
 * ClosePresentation instead of the base Close.
 */
using RALREVAN.TK2D;
using System.Collections;
using UnityEngine;

namespace RALREVAN.WB
{
    public class Menu_LandmarkRestore_Dependant : 
        Menu_Base
    {
        public Menu_LandmarkRestore_Dependant()
        {
            s_instance = this;
        }

        /// <summary>
        /// Members after Scroller_Max count up from 13, giving TitleBackground 20, Background 21
        /// and Backplate 22; ResolveLocalSpriteDepth returns the matching numbers.
        /// </summary>
        public enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,
            Scroller_Min = 0,
            Scroller_Max = 12,
            Text,
            Text_Outline,
            ButtonDecal,
            Button,
            Rectangle_Front,
            Rectangle_Mid,
            Rectangle_Back,
            TitleBackground,
            Background,
            Backplate,
            COUNT,
            LAST = Backplate,
        }

        public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            switch (eLocalSpriteDepth)
            {
                case Menu_Base.LocalSpriteDepth.Scroller_Max: return 12;
                case Menu_Base.LocalSpriteDepth.ButtonDecal: return 15;
                case Menu_Base.LocalSpriteDepth.Button: return 16;
                case Menu_Base.LocalSpriteDepth.Text: return 13;
                case Menu_Base.LocalSpriteDepth.Text_Outline: return 14;
                case Menu_Base.LocalSpriteDepth.Rectangle_Front: return 17;
                case Menu_Base.LocalSpriteDepth.Rectangle_Mid: return 18;
                case Menu_Base.LocalSpriteDepth.Rectangle_Back: return 19;
                case Menu_Base.LocalSpriteDepth.Background: return 21;
                // Any Menu_Base value not listed resolves to 0.
                default:
                    return 0;
            }
        }

        private static Menu_LandmarkRestore_Dependant s_instance;

        public static Menu_LandmarkRestore_Dependant Get
        {
            get
            {
                return s_instance;
            }
        }

        ~Menu_LandmarkRestore_Dependant()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        private Button m_pButton_Go;
        /// <summary>
        /// Target for the GO button; when it is null, Create adds no GO button.
        /// </summary>
        private BuildingObject m_pBuildingForGoButton;
        private tk2dSlicedSprite m_pSprite_TitleBackground;

        public virtual void Create(
            string strTitleText, 
            string strTextConfigContext, 
            string strDescriptionText, 
            string strFeatureBackgroundAsset,
            BuildingObject pBuildingForGoButton)
        {
            // Destroy runs first, so a second Create rebuilds the menu instead of stacking sprites
            // and buttons.
            Destroy();

            m_pBuildingForGoButton = pBuildingForGoButton;

            JSON_Menus_WB.JSON_LandmarkRestore_Dependant jConfig = JSONData.Get.Menus_WB.LandmarkRestore_Dependant;

            MTLTK2D.Get.PushRenderLayer(9);
            
            Create(
                "Menu Landmark Dependent",
                SpriteDepths.Get.Menu_LandmarkRestore_MinDepth,
                SpriteDepths.Get.Menu_LandmarkRestore_TouchInterceptor,
                jConfig.MenuConfig);

            // The title background is made outside the base helpers and kept in a field so Destroy
            // can remove it.
            m_pSprite_TitleBackground = TK2DFactory.Get.CreateSlicedSprite(
                null,
                jConfig.Asset_TitleBackground,
                null,
                (float)LocalSpriteDepth.TitleBackground,
                PositionParent.transform);
            m_pSprite_TitleBackground.anchor = jConfig.Anchor_TitleBackground;
            m_pSprite_TitleBackground.SetPositionXY(jConfig.Pos_TitleBackground.V2);
            m_pSprite_TitleBackground.SetDimensions(jConfig.Size_TitleBackground.V2);

            // Null title or description text becomes an empty label instead of being skipped.
            SetText("Text_Title", jConfig.TextConfig_Title, strTitleText ?? string.Empty);
            SetText("Text_Description", jConfig.TextConfig_Description, strDescriptionText ?? string.Empty);

            // CanClose is virtual; a derived menu that returns false gets no close button.
            if (CanClose())
            {
                CreateButton("Button_Close", jConfig.ButtonConfig_Close, OnClick_Close);
            }

            if (m_pBuildingForGoButton != null)
            {
                Button pGoButton = CreateButton("Button_GO", jConfig.ButtonConfig_GO, OnClick_Go);
                SetText("Text_GO", jConfig.TextConfig_GO, jConfig.TextKey_GO.LocalizeKey());
                // Registering the label with the button's animation makes the GO text move with
                // the button press.
                pGoButton.RegisterAnimation("Default", GetText("Text_GO").transform, false, false);
            }

            MTLTK2D.Get.PopRenderLayer();
        }

        public override void Destroy()
        {
            // Tracked coroutines are stopped before the objects they might touch are destroyed.
            StopAllTrackedCoroutines();
            MTLTK2D.SafeDestroy(ref m_pButton_Go);
            MTLTK2D.SafeDestroy(ref m_pSprite_TitleBackground);

            base.Destroy();
        }

        public override bool ShouldCloseWhenWorldClicked()
        {
            return true;
        }

        public override void Close()
        {
            ClosePresentation();
        }

        #region Callbacks

        public override void OnClick_Close(tk2dUIItem pItem)
        {
            Close();
        }

        protected virtual bool CanClose()
        {
            return true;
        }

        private void OnClick_Go(tk2dUIItem pItem)
        {
            // Seeks to the centre of the building's footprint, computed from its grid location and
            // art size, before the menu closes.
            Vector2 vLocation = WorldGridMath.GetCenterGridLocation(m_pBuildingForGoButton.GridLocation, m_pBuildingForGoButton.GetArtSpec().Size);
            WorldView.Get.SeekToGridLocation(vLocation, true, "Click_FeatureTease_Go");
            Close();
            // The follow-up coroutine is started on the engine object, not through this menu.
            RALREVANEngine.Get.StartCoroutine(OnClick_GoImpl());
        }

        private IEnumerator OnClick_GoImpl()
        {
            // Active tools are turned off first. Then the coroutine waits for the camera to settle
            // on the building, and only after that is Tool_InteractWithObject configured for the
            // building and activated.
            ToolManager.Get.DeactivateActiveTools();

            yield return WorldView.Get.TrackCoroutine(WorldView.Get.SeekToWorldObjectAndWaitForSettle(m_pBuildingForGoButton, true, "Click_FeatureTease_Go", false), string.Empty);

            ToolManager.Get.GetTool<Tool_InteractWithObject>().Configure(m_pBuildingForGoButton, false);
            ToolManager.Get.ActivateTool<Tool_InteractWithObject>();
        }

        #endregion
    }
}
