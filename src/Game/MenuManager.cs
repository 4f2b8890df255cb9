/*
 * Tints and layers menu background sprites by the player's "xp" level, using per-level colours for
 * the border, filler and pattern. Initialize only defers to the base, and a static singleton is
 * set by the constructor.
 */
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using LevelManager = RALREVAN.WB.LevelManager;

namespace Game
{
    public class MenuManager : RALREVAN.WB.MenuManager
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        public override void ConfigureBackgroundSprites(Menu_Base pMenu, Button pButton_Background, tk2dSlicedSprite pSprite_Filler, tk2dSprite pSprite_Pattern)
        {
            // Orders the layers from front to back: border button in the middle, pattern behind
            // it, filler at the very back.
            pButton_Background.SetLocalDepth(pMenu.ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth.Rectangle_Mid));
            pSprite_Pattern.SetLocalDepth(pMenu.ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth.Rectangle_Back));
            pSprite_Filler.SetLocalDepth(pMenu.ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth.Background));

            int iLevel = LevelManager.Get.GetLevel("xp");
            UnityEngine.Color cBorderColor = (UnityEngine.Color)GameUtility.GetColorForLevel("Menu_Background_Border", iLevel);
            UnityEngine.Color cFillerColor = (UnityEngine.Color)GameUtility.GetColorForLevel("Menu_Background_Filler", iLevel);
            UnityEngine.Color cPatternColor = (UnityEngine.Color)GameUtility.GetColorForLevel("Menu_Background_Pattern", iLevel);

            // The pressed sprite gets the border colour too, so pressing the background does not
            // change its tint.
            pButton_Background.GetNormalSprite().SetColor(cBorderColor);
            pButton_Background.GetPressedSprite().SetColor(cBorderColor);
            pSprite_Filler.SetColor(cFillerColor);
            pSprite_Pattern.SetColor(cPatternColor);
        }        

        #region SINGLETON
        private static MenuManager s_instance;
        public MenuManager()
        {
            s_instance = this;
        }

        public static MenuManager Get
        {
            get
            {
                return s_instance;
            }
        }

        ~MenuManager()
        {
            // Clears the static only if it still points at this instance.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion
    }
}
