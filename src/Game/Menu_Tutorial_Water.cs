/*
 * Shows the watering tutorial as a scripted presentation built on the blank presentation menu,
 * using the shared blank layout and this tutorial's script config. Depth names in the script
 * resolve through GetDepth against the local enum, and ResolveLocalSpriteDepth maps the standard
 * slots onto matching values of that enum.
 */
using RALREVAN;
using RALREVAN.TK2D;

namespace Game {
    public class Menu_Tutorial_Water : Menu_ScriptedPresentation_Blank {
        /// <summary>
        /// Set by each constructor and read through Get.
        /// </summary>
        private static Menu_Tutorial_Water s_instance;

        public Menu_Tutorial_Water() {
            s_instance = this;
        }

        /// <summary>
        /// Standard slots map to ButtonDecal 29 up to Background 37, above the field and tumbler
        /// values; Scroller_Max stays 12, and any other slot, including zero, gives 0.
        /// </summary>
        public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth) {
            switch (eLocalSpriteDepth) {
                default:
                    if ((int) eLocalSpriteDepth != 0) {
                        break;
                    }
                    return 0;

                case Menu_Base.LocalSpriteDepth.Scroller_Max:
                    return 12;

                case Menu_Base.LocalSpriteDepth.ButtonDecal:
                    return 0x1d;

                case Menu_Base.LocalSpriteDepth.Button:
                    return 30;

                case Menu_Base.LocalSpriteDepth.Text:
                    return 0x1f;

                case Menu_Base.LocalSpriteDepth.Text_Outline:
                    return 0x20;

                case Menu_Base.LocalSpriteDepth.Rectangle_Front:
                    return 0x21;

                case Menu_Base.LocalSpriteDepth.Rectangle_Mid:
                    return 0x22;

                case Menu_Base.LocalSpriteDepth.Rectangle_Back:
                    return 0x23;

                case Menu_Base.LocalSpriteDepth.Background:
                    return 0x25;
            }
            return 0;
        }

        public static Menu_Tutorial_Water Get {
            get {
                return s_instance;
            }
        }

        /// <summary>
        /// Clears the shared instance only when it still refers to this object, so a newer instance
        /// stays registered.
        /// </summary>
        ~Menu_Tutorial_Water() {
            if (s_instance == this) {
                s_instance = null;
            }
        }

        public void Create() {
            Create("Menu Tutorial Water", 0xb68, 0xb8e,
                RALREVAN.TK2D.JSONData.Get.Menus_TK2D.Blank_ScriptedPresentation.MenuConfig,
                JSONData.Get.Menus_Game.Tutorial_Water.ScriptedPresentationConfig);
        }

        /// <summary>
        /// Converts a depth name from the script to its local enum value; "Rain" gives 20.
        /// </summary>
        protected override int GetDepth(string strDepth) {
            return (int) strDepth.ToEnum<LocalSpriteDepth>();
        }

        /// <summary>
        /// Tumblers fill 21–26 in pairs, Field_01 21–22, Field_03 23–24 and Field_02 25–26, just
        /// below Field_Lower 27 and Field_Higher 28; LAST equals Background (37) and COUNT is one
        /// past it.
        /// </summary>
        public enum LocalSpriteDepth {
            ProductionMenu = 0x13,
            Button = 30,
            ButtonDecal = 0x1d,
            Field_Higher = 0x1c,
            Field_Lower = 0x1b,
            Field_01_Tumbler_01 = 0x15,
            Field_01_Tumbler_02 = 0x16,
            Field_02_Tumbler_01 = 0x19,
            Field_02_Tumbler_02 = 0x1a,
            Field_03_Tumbler_01 = 0x17,
            Field_03_Tumbler_02 = 0x18,
            Background = 0x25,
            COUNT = 0x26,
            IngredientBackground = 0x10,
            IngredientIcon = 15,
            Resource = 0x11,
            Arrow = 0x12,
            LAST = 0x25,
            Rain = 20,
            Rectangle_Back = 0x23,
            Rectangle_Front = 0x21,
            Rectangle_Mid = 0x22,
            ResourceWithHand = 14,
            Scroller_Max = 12,
            Scroller_Min = 0,
            Text = 0x1f,
            Text_Outline = 0x20,
            TitleBackground = 0x24,
            TutorialHand = 13,
            UNSPECIFIED = -1
        }
    }
}
