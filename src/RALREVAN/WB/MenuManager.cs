/*
 * Singleton layer over RALREVAN.TK2D.MenuManager that adds an overridable hook for setting up a
 * menu's background button and sprites; the hook does nothing here.
 */
namespace RALREVAN.WB
{
    public class MenuManager : RALREVAN.TK2D.MenuManager
    {
        public MenuManager()
        {
            s_instance = this;
        }

        static MenuManager()
        {
        }

        public static RALREVAN.WB.MenuManager Get
        {
            get
            {
                return s_instance;
            }
        }

        ~MenuManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        virtual public void ConfigureBackgroundSprites(RALREVAN.TK2D.Menu_Base pMenu, RALREVAN.TK2D.Button pButton_Background, tk2dSlicedSprite pSprite_Filler, tk2dSprite pSprite_Pattern)
        {
        }

        private static RALREVAN.WB.MenuManager s_instance = null;
    }
}
