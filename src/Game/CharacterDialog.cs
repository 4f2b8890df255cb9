/*
 * Wraps the engine's character dialog so that only one tutorial dialog shows at a time: Show waits
 * until TutorialMessageManager allows a dialog and then reports it showing, and Hide reports it
 * hidden once the out-transition ends. Dialog text has <TOWNNAME> replaced by the current world
 * name. Each mood change loads a new character texture through an asset handle, while the vignette
 * background is loaded only once. A tracked coroutine builds the sprites after both textures have
 * loaded. A handle value of -1 means nothing is loaded, and Destroy unloads whatever is still
 * held.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.TK2D;
using RALREVAN.Util;
using ResourceLoadingManager = RALREVAN.WB.ResourceLoadingManager;

namespace Game
{
    public class CharacterDialog : RALREVAN.TK2D.CharacterDialog
    {
        public CharacterDialog(int iRenderLayer)
            : base(iRenderLayer)
        { }

        public override IEnumerator Show(
            string strCharacter, 
            string strMood,
            string strLayout, 
            string strTransitionInType, 
            bool bShowTapToContinueText,
            string strLocation = null)
        {
            // Polls once per frame and keeps waiting for as long as the manager refuses a dialog.
            while (!TutorialMessageManager.Get.ShouldShowDialog())
                yield return CoroutineCaches.NextFrame;

            // The manager is told before the base Show starts, so other dialogs waiting here stay
            // blocked during the in-transition.
            TutorialMessageManager.Get.ShowingDialog();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(base.Show(strCharacter, strMood, strLayout, strTransitionInType, bShowTapToContinueText, strLocation)));
        }

        public override IEnumerator Hide(string strTransitionOutType)
        {
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(base.Hide(strTransitionOutType)));
            // Reported only after the out-transition finishes, so the next dialog cannot appear
            // over this one.
            TutorialMessageManager.Get.HidingDialog();
        }

        public override void Destroy()
        {
            // Each handle is reset to -1 after unloading, so a repeat call skips it.
            if (m_lCharacterAssetHandle != -1)
            {
                ResourceLoadingManager.Get.UnloadAsset(m_lCharacterAssetHandle);
                m_lCharacterAssetHandle = -1;
            }

            if (m_lCharacterBackgroundAssetHandle != -1)
            {
                ResourceLoadingManager.Get.UnloadAsset(m_lCharacterBackgroundAssetHandle);
                m_lCharacterBackgroundAssetHandle = -1;
            }

            MTLTK2D.SafeDestroy(ref m_pSpriteFromTexture_Character);
            MTLTK2D.SafeDestroy(ref m_pSpriteFromTexture_CharacterBackground);

            base.Destroy();
        }

        override protected string GetTextOverride(string strDialogText)
        {
            // For example, with the world named Harbor, "Welcome to <TOWNNAME>" becomes "Welcome
            // to Harbor" before the base override runs.
            string strReplacedDialogText = strDialogText.Replace("<TOWNNAME>", GameLogic.Get.CurrentWorldName);
            return base.GetTextOverride(strReplacedDialogText);
        }

        override protected void CreateCharacterSprite(string strMood)
        {
            DirectorScriptCharacterSpec pCharacterSpec = DirectorScriptCharacterSpecManager.Get.GetDirectorScriptCharacterSpecs(Character);
            // The previous mood texture is released on every mood change. The background handle
            // below is kept and loaded only on first use.
            if (m_lCharacterAssetHandle != -1)
            {
                ResourceLoadingManager.Get.UnloadAsset(m_lCharacterAssetHandle);
                m_lCharacterAssetHandle = -1;
            }
            ResourceLoadingManager.Get.BeginLoadingTextureFromRuntimeBundle(pCharacterSpec.GetMoodAsset(strMood), out m_lCharacterAssetHandle);
            if (m_lCharacterBackgroundAssetHandle == -1)
            {
                ResourceLoadingManager.Get.BeginLoadingTextureFromRuntimeBundle(Config.Asset_VignetteBackground, out m_lCharacterBackgroundAssetHandle);
            }
            // Returns before the textures have loaded; the sprites appear later from
            // Handle_ShowCharacter.
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_ShowCharacter()));
        }

        private IEnumerator Handle_ShowCharacter()
        {
            // Both loads are awaited in turn, so the sprites are built only after both textures
            // are available.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ResourceLoadingManager.Get.WaitForAssetToLoad(m_lCharacterAssetHandle)));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ResourceLoadingManager.Get.WaitForAssetToLoad(m_lCharacterBackgroundAssetHandle)));
            // Sprites are created on layer 9; the pop below must pair with this push.
            MTLTK2D.Get.PushRenderLayer(9);

            Texture2D tex = ResourceLoadingManager.Get.GetAssetIfLoaded(m_lCharacterAssetHandle) as Texture2D;
            // The old character sprite is destroyed before its replacement, so only one character
            // sprite exists at a time.
            MTLTK2D.SafeDestroy(ref m_pSpriteFromTexture_Character);
            m_pSpriteFromTexture_Character = TK2DFactory.Get.CreateSpriteFromTexture(tex, SpriteDepths.Get.Character_Dialog_Character, ContentObject.transform);
            m_pSpriteFromTexture_Character.SetPositionXY(LayoutConfig.Pos_Character.V2);

            // The background sprite is built once and reused across mood changes.
            if (m_pSpriteFromTexture_CharacterBackground == null)
            {
                tex = ResourceLoadingManager.Get.GetAssetIfLoaded(m_lCharacterBackgroundAssetHandle) as Texture2D;

                m_pSpriteFromTexture_CharacterBackground = TK2DFactory.Get.CreateSpriteFromTexture(tex, SpriteDepths.Get.Character_Dialog_CharacterBackground, ContentObject.transform);
                m_pSpriteFromTexture_CharacterBackground.SetPositionXY(LayoutConfig.Pos_CharacterBackground.V2);
            }

            MTLTK2D.Get.PopRenderLayer();

        }

        private tk2dSpriteFromTexture m_pSpriteFromTexture_Character;
        private tk2dSpriteFromTexture m_pSpriteFromTexture_CharacterBackground;
        private long m_lCharacterAssetHandle = -1;
        private long m_lCharacterBackgroundAssetHandle = -1;
    }
}
