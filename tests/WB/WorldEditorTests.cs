using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using RALREVAN;
using RALREVAN.WB;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Menu_WorldEditor = Game.Menu_WorldEditor;
using Tool_WorldEditor = Game.Tool_WorldEditor;

namespace Tests.WB
{
    /// <summary>
    /// The world editor as the player uses it, in the whole game of the start program's scene
    /// (offline): opened from the main menu, a road laid with a tap on an empty cell and
    /// confirmed, then closed with its back button.
    /// </summary>
    public class WorldEditorTests : GameTest
    {
        public WorldEditorTests(ITestOutputHelper pOutput) : base(pOutput)
        {
        }

        [Fact]
        public void ARoadTappedOnAnEmptyCellIsLaidAndTheEditorCloses()
        {
            StartGame();
            Vector2i vCell = new Vector2i(16, 4);
            Assert.Null(RoadManager.Get.GetRoadAtLocation(vCell));

            // The HUD's main menu button, then the main menu's world editor button.
            Press(typeof(Game.HUD), "m_pButton_MainMenu", Game.HUD.Get);
            Frames(30);
            Press(typeof(Game.Menu_Main), "m_pButton_WorldEditor", Game.Menu_Main.Get);
            Frames(60);
            Assert.True(Menu_WorldEditor.Get.Showing);

            // The road mode's radio button selects the first road of the tuning.
            List<RALREVAN.TK2D.Button> lst_pModes = (List<RALREVAN.TK2D.Button>)Field(typeof(Menu_WorldEditor), "m_lst_pRadioButtons_Modes", Menu_WorldEditor.Get);
            Assert.True(tk2dUIManager.Press(lst_pModes[1].GetComponent<tk2dUIItem>()));
            Frames(5);
            Tool_WorldEditor pTool = ToolManager.Get.GetTool<Tool_WorldEditor>();
            Assert.Equal(RALREVAN.WB2D.Tool_WorldEditor.Mode.DrawRoad, pTool.GetMode());

            // A quick tap on the cell, then the confirm button of the tool's menu.
            Vector2 vTap = new Vector2(vCell.x + 0.5f, vCell.y + 0.5f);
            Assert.True(pTool.Handle_TouchDownAtGridLocation_WhenActive(vTap, vTap));
            Frames(1);
            pTool.Handle_TouchUpAtGridLocation_WhenActive(vTap, vTap);
            Frames(5);
            Press(typeof(RALREVAN.WB2D.ToolContextMenu_WorldEditor), "m_pButton_Confirm", Field(typeof(RALREVAN.WB2D.Tool_WorldEditor), "m_pContextMenu", pTool));
            Frames(10);

            RoadObject pRoad = RoadManager.Get.GetRoadAtLocation(vCell);
            Assert.NotNull(pRoad);
            Assert.Equal("Road", pRoad.Spec.UniqueWorldObjectID_Prefix);

            Press(typeof(Menu_WorldEditor), "m_pButton_Back", Menu_WorldEditor.Get);
            Frames(60);
            Assert.False(Menu_WorldEditor.Get.Showing);
            Assert.Same(pRoad, RoadManager.Get.GetRoadAtLocation(vCell));
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        private static void Press(Type pType, string strButton, object pMenu)
        {
            Assert.True(tk2dUIManager.Press(((RALREVAN.TK2D.Button)Field(pType, strButton, pMenu)).GetComponent<tk2dUIItem>()));
        }

        private static object Field(Type pType, string strName, object pInstance)
        {
            return pType.GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pInstance);
        }
    }
}
