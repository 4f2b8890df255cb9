/*
 * Shows the harvest tutorial as a scripted presentation built on the blank presentation menu.
 * Create passes the shared blank menu layout together with this tutorial's script config. GetDepth
 * turns depth names in that script into numbers through the local enum. ResolveLocalSpriteDepth
 * gives the standard slots values that match the same enum, so base-menu parts and scripted
 * sprites share one depth scale.
 */
using RALREVAN;
using RALREVAN.TK2D;

namespace Game {
    public class Menu_Tutorial_Harvest : Menu_ScriptedPresentation_Blank {
        /// <summary>
        /// Set by each constructor; the finalizer clears it only when it still refers to the object
        /// being finalized.
        /// </summary>
        private static Menu_Tutorial_Harvest s_instance;

        public Menu_Tutorial_Harvest() {
            s_instance = this;
        }

        /// <summary>
        /// Standard slots map to the top of the local scale (ButtonDecal 46 up to Background 54),
        /// above every field sprite; Scroller_Max stays 12, and any other slot, zero included,
        /// gives 0.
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
                    return 0x2e;

                case Menu_Base.LocalSpriteDepth.Button:
                    return 0x2f;

                case Menu_Base.LocalSpriteDepth.Text:
                    return 0x30;

                case Menu_Base.LocalSpriteDepth.Text_Outline:
                    return 0x31;

                case Menu_Base.LocalSpriteDepth.Rectangle_Front:
                    return 50;

                case Menu_Base.LocalSpriteDepth.Rectangle_Mid:
                    return 0x33;

                case Menu_Base.LocalSpriteDepth.Rectangle_Back:
                    return 0x34;

                case Menu_Base.LocalSpriteDepth.Background:
                    return 0x36;
            }
            return 0;
        }

        public static Menu_Tutorial_Harvest Get {
            get {
                return s_instance;
            }
        }

        ~Menu_Tutorial_Harvest() {
            if (ReferenceEquals(s_instance, this)) {
                s_instance = null;
            }
        }

        public void Create() {
            Create("Menu Tutorial Harvest", 0xb30, 0xb67, RALREVAN.TK2D.JSONData.Get.Menus_TK2D.Blank_ScriptedPresentation.MenuConfig, JSONData.Get.Menus_Game.Tutorial_Harvest.ScriptedPresentationConfig);
        }

        /// <summary>
        /// Parses a depth name from the script, such as "Field_02_Tumbler_01", into the local enum
        /// and returns its value, 38 in that case.
        /// </summary>
        protected override int GetDepth(string strDepth) {
            return (int) strDepth.ToEnum<LocalSpriteDepth>();
        }

        /// <summary>
        /// Each field has its own block of nine values, Field_01 17–25, Field_03 26–34 and Field_02
        /// 35–43, with the two tumblers placed between the fourth and fifth flowers of their field;
        /// LAST equals Background (54) and COUNT is one past it.
        /// </summary>
        public enum LocalSpriteDepth {
            ProductionMenu = 0x10,
            Button = 0x2f,
            ButtonDecal = 0x2e,
            Field_Higher = 0x2d,
            Field_Lower = 0x2c,
            Field_01_Flower_01 = 0x19,
            Field_01_Flower_02 = 0x18,
            Field_01_Flower_03 = 0x17,
            Field_01_Flower_04 = 0x16,
            Field_01_Flower_05 = 0x13,
            Field_01_Flower_06 = 0x12,
            Field_01_Flower_07 = 0x11,
            Field_01_Tumbler_01 = 20,
            Field_01_Tumbler_02 = 0x15,
            Field_02_Flower_01 = 0x2b,
            Field_02_Flower_02 = 0x2a,
            Field_02_Flower_03 = 0x29,
            Field_02_Flower_04 = 40,
            Field_02_Flower_05 = 0x25,
            Field_02_Flower_06 = 0x24,
            Field_02_Flower_07 = 0x23,
            Field_02_Tumbler_01 = 0x26,
            Field_02_Tumbler_02 = 0x27,
            Field_03_Flower_01 = 0x22,
            Field_03_Flower_02 = 0x21,
            Field_03_Flower_03 = 0x20,
            Field_03_Flower_04 = 0x1f,
            Field_03_Flower_05 = 0x1c,
            Field_03_Flower_06 = 0x1b,
            Field_03_Flower_07 = 0x1a,
            Field_03_Tumbler_01 = 0x1d,
            Field_03_Tumbler_02 = 30,
            Background = 0x36,
            COUNT = 0x37,
            CollectionTool = 14,
            LAST = 0x36,
            Arrow = 15,
            Rectangle_Back = 0x34,
            Rectangle_Front = 0x32,
            Rectangle_Mid = 0x33,
            Scroller_Max = 12,
            Scroller_Min = 0,
            Text = 0x30,
            Text_Outline = 0x31,
            TitleBackground = 0x35,
            TutorialHand = 13,
            UNSPECIFIED = -1
        }
    }
}
