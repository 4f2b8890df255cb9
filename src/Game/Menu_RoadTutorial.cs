/*
 * Scripted tutorial for road building built on the blank scripted-presentation menu, with its own
 * sprite depth layout. ResolveLocalSpriteDepth maps the base menu's depth names to this layout's
 * numbers, and GetDepth turns depth names from the presentation config into the same numbers.
 * Create opens the menu with the blank presentation's menu config and this game's road-tutorial
 * script.
 */
using RALREVAN.TK2D;
using UnityEngine;
using RALREVAN;

namespace Game
{
    public class Menu_RoadTutorial : RALREVAN.TK2D.Menu_ScriptedPresentation_Blank
    {
        /// <summary>
        /// Local depth order used by the script; the numbers match those returned by
        /// ResolveLocalSpriteDepth. TutorialHand and the three road depths are reachable only by
        /// name through GetDepth.
        /// </summary>
        public enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,
            Scroller_Min = 0,
            Scroller_Max = 12,
            TutorialHand = 13,
            ButtonDecal = 14,
            Button = 15,
            RoadStart = 16,
            RoadMiddle = 17,
            RoadEnd = 18,
            Ground = 19,
            Text = 20,
            Text_Outline = 21,
            Rectangle_Front = 22,
            Rectangle_Mid = 23,
            Rectangle_Back = 24,
            Background = 25,

            COUNT,
            LAST = Background
        }

        private static Menu_RoadTutorial s_instance;
        public Menu_RoadTutorial() { s_instance = this; }

        public override int ResolveLocalSpriteDepth(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            // Each case returns the same number as the like-named local value, e.g. Background
            // gives 25.
            switch (eLocalSpriteDepth)
            {
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Scroller_Min:
                    return 0;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Scroller_Max:
                    return 12;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.ButtonDecal:
                    return 14;   
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Button:   // Transparent button that covers the UI
                    return 15;  
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Text:
                    return 20;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Text_Outline:
                    return 21;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Front:
                    return 22;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Mid:
                    return 23;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Back:
                    return 24;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Background:
                    return 25;
            }

            // Any base value not listed, including TutorialHand and UNSPECIFIED, gets 0, the same
            // as Scroller_Min.
            return 0;
        }

        public static Menu_RoadTutorial Get
		{
			get
			{
				return s_instance;
			}
		}

		~Menu_RoadTutorial() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
        
        public void Create()
        {
            Create("Menu Road Tutorial", 3088, 3114, RALREVAN.TK2D.JSONData.Get.Menus_TK2D.Blank_ScriptedPresentation.MenuConfig, JSONData.Get.Menus_Game.Tutorial_Roads.ScriptedPresentationConfig);
        }

        protected override int GetDepth(string strDepth)
        {
            // Parses a depth name from the script into the local enum, e.g. "RoadEnd" gives 18.
            return (int)strDepth.ToEnum<LocalSpriteDepth>();
        }
	}
}
