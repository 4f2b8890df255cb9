/*
 * Builds the settings menu. It has a close button with an overlay decal, four buttons that open
 * other menus, and two sliders for sound-effect and music volume. Create tears down any earlier
 * build, reads the Settings JSON config, and creates every element inside a pushed render layer.
 * The sliders start at the current AudioManager volumes and write back through their move
 * handlers. Update ticks whichever sliders exist, and Destroy releases the sprites and sliders
 * this class owns before the base teardown.
 */
using RALREVAN.TK2D;
using UnityEngine;

namespace RALREVAN.WB
{
    public class Menu_Settings : Menu_Base
    {
        #region --- LocalSpriteDepth ---

        /// <summary>
        /// Local depth values for this menu. The 13 to 20 range is kept for slider bars, which
        /// receive SliderBar_Min as their base depth.
        /// </summary>
        public enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,

            Scroller_Min = 0,
            Scroller_Max = 12,

            SliderBar_Min = 13, 
            SliderBar_Max = 20, 

            Text = 21,
            Text_Outline = 22,

            ButtonDecal = 23,
            Button = 24,

            Rectangle_Front = 25,
            Rectangle_Mid = 26,
            Rectangle_Back = 27, 
            Background_Title = 28,
            Background = 29, 

            COUNT,
            LAST = Background,
        }

        #endregion // LocalSpriteDepth

        #region private members

        // Assets
        private tk2dSprite m_pOverlay_Close;

        private SliderBar m_pSliderBar_Sound; 
        private SliderBar m_pSliderBar_Music; 
        private tk2dSlicedSprite m_pSprite_TitleBackground;

        /// <summary>
        /// Config cached by Create so later steps do not look it up again.
        /// </summary>
        private JSON_Menus_WB.JSON_Settings m_pConfig;

        #endregion 

        #region singleton

        /// <summary>
        /// Each construction replaces the instance returned by Get.
        /// </summary>
        public Menu_Settings()
        {
            s_instance = this;
        }
        static Menu_Settings()
        {
        }
        
        #endregion

        /// <summary>
        /// Translates base-menu depth slots into this menu's local numbers, for example Text to 21
        /// and Background to 29.
        /// </summary>
        public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            switch (eLocalSpriteDepth)
            {
                case Menu_Base.LocalSpriteDepth.Scroller_Min: return 0;
                case Menu_Base.LocalSpriteDepth.Scroller_Max: return 12;

                case Menu_Base.LocalSpriteDepth.ButtonDecal: return 23;
                case Menu_Base.LocalSpriteDepth.Button: return 24;

                case Menu_Base.LocalSpriteDepth.Text: return 21;
                case Menu_Base.LocalSpriteDepth.Text_Outline: return 22;

                case Menu_Base.LocalSpriteDepth.Rectangle_Front: return 25;
                case Menu_Base.LocalSpriteDepth.Rectangle_Mid: return 26;
                case Menu_Base.LocalSpriteDepth.Rectangle_Back: return 27;
                case Menu_Base.LocalSpriteDepth.Background: return 29;
            }

            // Unmapped slots fall back to 0, the scroller minimum.
            return (int)LocalSpriteDepth.Scroller_Min;
        }

        #region creation-related

        public static Menu_Settings Get
        {
            get { return s_instance; }
        }

        private static Menu_Settings s_instance;

        /// <summary>
        /// Clears the singleton only when it still refers to this object, so a newer instance
        /// survives the collection of an older one.
        /// </summary>
        ~Menu_Settings()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        #endregion

        /// <summary>
        /// Builds the menu from scratch. It is virtual, so subclasses can replace the layout.
        /// </summary>
        public virtual void Create()
        {
            // Tears down any earlier build first, so calling Create again does not leave duplicate
            // sprites or sliders.
            Destroy();

            MTLTK2D.Get.PushRenderLayer(9);

            m_pConfig = JSONData.Get.Menus_WB.Settings;

            Create("Menu Settings", 
                SpriteDepths.Get.Menu_Settings_MinDepth, 
                SpriteDepths.Get.Menu_Settings_TouchInterceptor, 
                m_pConfig.MenuConfig
                );

            // Text
            SetText("Title", m_pConfig.TextConfig_Title, m_pConfig.TextKey_Title.LocalizeKey());


            // BG {
            m_pSprite_TitleBackground = TK2DFactory.Get.CreateSlicedSprite(null, m_pConfig.Asset_TitleBackground, null, (float)LocalSpriteDepth.Background_Title, PositionParent.transform);
            m_pSprite_TitleBackground.SetPositionXY(m_pConfig.Pos_TitleBackground.V2);
            m_pSprite_TitleBackground.SetDimensions(m_pConfig.Size_TitleBackground.V2);
            m_pSprite_TitleBackground.anchor = m_pConfig.Anchor_TitleBackground;
            // }

            // "Close" Button 
            CreateButton("Button_Close", m_pConfig.ButtonConfig_Close, OnClick_Close);

            // A decal drawn over the close button at ButtonDecal depth. It is owned and destroyed
            // separately from the button itself.
            m_pOverlay_Close = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Overlay_Close, (float)LocalSpriteDepth.ButtonDecal, PositionParent.transform);
            m_pOverlay_Close.SetPositionXY(m_pConfig.Pos_Overlay_Close.V2);

            // Registers the decal with the close button's "Default" animation so the two move
            // together.
            GetButton("Button_Close").RegisterAnimation("Default", m_pOverlay_Close.transform);

            // Buttons
            CreateButton("Button_ChangeName", m_pConfig.ButtonConfig_ChangeName, OnClick_ChangeName);
            CreateButton("Button_Advanced", m_pConfig.ButtonConfig_Advanced, OnClick_Advanced);
            CreateButton("Button_Help", m_pConfig.ButtonConfig_Help, OnClick_Help);
            CreateButton("Button_WorldRecovery", m_pConfig.ButtonConfig_WorldRecovery, OnClick_WorldRecovery);

            // Text
            SetText("Text_ChangeName", m_pConfig.TextConfig_ChangeNameButton, m_pConfig.TextKey_ChangeNameButton.LocalizeKey());
            SetText("Text_Advanced", m_pConfig.TextConfig_AdvancedButton, m_pConfig.TextKey_AdvancedButton.LocalizeKey());
            SetText("Text_Help", m_pConfig.TextConfig_HelpButton, m_pConfig.TextKey_HelpButton.LocalizeKey());
            SetText("Text_WorldRecovery", m_pConfig.TextConfig_WorldRecoveryButton, m_pConfig.TextKey_WorldRecoveryButton.LocalizeKey());

            // Each label is registered with its button's animation, so the text follows the button
            // when it animates.
            GetButton("Button_ChangeName").RegisterAnimation("Default", GetText("Text_ChangeName").transform);
            GetButton("Button_Advanced").RegisterAnimation("Default", GetText("Text_Advanced").transform);
            GetButton("Button_Help").RegisterAnimation("Default", GetText("Text_Help").transform);
            GetButton("Button_WorldRecovery").RegisterAnimation("Default", GetText("Text_WorldRecovery").transform);

            // Sliders
            SetText("Text_SoundSlider", m_pConfig.TextConfig_SoundSlider, m_pConfig.TextKey_SoundSlider.LocalizeKey());
            SetText("Text_MusicSlider", m_pConfig.TextConfig_MusicSlider, m_pConfig.TextKey_MusicSlider.LocalizeKey());

            // Each slider is optional. With no config it stays null, and both Update and Destroy
            // handle that case.
            if (m_pConfig.SliderConfig_Sound != null)
            {
                // The slider starts at the current SFX volume and reports changes to
                // Handle_SoundSliderMove. It is placed using the position parent's local XY.
                m_pSliderBar_Sound = new SliderBar(AudioManager.Get.GetVolume(AudioGroupContexts.Get.SFX), Handle_SoundSliderMove, m_pConfig.SliderConfig_Sound, ProgressBar.Orientation.Right, (int)LocalSpriteDepth.SliderBar_Min, PositionParent, PositionParent.transform.GetLocalPositionXY());
            }

            if (m_pConfig.SliderConfig_Music != null)
            {
                m_pSliderBar_Music = new SliderBar(AudioManager.Get.GetVolume(AudioGroupContexts.Get.Music), Handle_MusicSliderMove, m_pConfig.SliderConfig_Music, ProgressBar.Orientation.Right, (int)LocalSpriteDepth.SliderBar_Min, PositionParent, PositionParent.transform.GetLocalPositionXY());
            }

            // Ends render layer 9, which was pushed near the start of Create.
            MTLTK2D.Get.PopRenderLayer(); 
        }

        /// <summary>
        /// Slider bars are released through RALREVANEngine.SafeDestroy, which also clears the
        /// fields, so the null checks in Update stay valid after a teardown.
        /// </summary>
        public override void Destroy()
        {
            // Assets
            MTLTK2D.SafeDestroy(ref m_pSprite_TitleBackground); 


            // The close overlay and both sliders are released before base.Destroy frees the shared
            // menu elements.
            MTLTK2D.SafeDestroy(ref m_pOverlay_Close);
            RALREVANEngine.SafeDestroy(ref m_pSliderBar_Sound); 
            RALREVANEngine.SafeDestroy(ref m_pSliderBar_Music); 

            base.Destroy();
        }

        #region per-class functionality

        /// <summary>
        /// Unlike the sell dialog, clicking the world closes this menu.
        /// </summary>
        public override bool ShouldCloseWhenWorldClicked()
        {
            return true;
        }

        /// <summary>
        /// Sliders are updated by hand after the base update, since the base menu does not track
        /// them. A slider that was never created is skipped.
        /// </summary>
        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);

            if (m_pSliderBar_Music != null)
                m_pSliderBar_Music.Update(fDeltaTime);

            if (m_pSliderBar_Sound != null)
                m_pSliderBar_Sound.Update(fDeltaTime);
        }

        #endregion

        #region event handlers

        public override void OnClick_Close(tk2dUIItem pItem)
        {
            Close();
        }

        private void OnClick_ChangeName(tk2dUIItem pItem)
        {
            // Opens the change-name menu through its singleton without closing this one.
            Menu_ChangeName.Get.Create(false); 
        }

        private void OnClick_Advanced(tk2dUIItem pItem)
        {
            Menu_AdvancedSettings.Get.Create(); 
        }

        private void OnClick_Help(tk2dUIItem pItem)
        {
            Menu_Help.Get.Create(); 
        }

        private void OnClick_About(tk2dUIItem pItem)
        {

        }

        private void OnClick_MessageBoard(tk2dUIItem pItem)
        {

        }

        private void OnClick_WorldRecovery(tk2dUIItem pItem)
        {
            Menu_WorldRecovery.Get.Create(); 
        }

        private void Handle_SoundSliderMove(float f0to1_Progress)
        {
            // Slider progress runs from 0 to 1 and is passed straight through as the SFX group
            // volume. The music handler below does the same for the Music group.
            AudioManager.Get.SetVolume(AudioGroupContexts.Get.SFX, f0to1_Progress);
        }

        private void Handle_MusicSliderMove(float f0to1_Progress)
        {
            AudioManager.Get.SetVolume(AudioGroupContexts.Get.Music, f0to1_Progress);
        }


        #endregion
    }
}
