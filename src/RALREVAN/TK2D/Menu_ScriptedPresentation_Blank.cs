using UnityEngine;

namespace RALREVAN.TK2D
{
  public class Menu_ScriptedPresentation_Blank : Menu_ScriptedPresentation
  {
    public override void Destroy ()
    {
      // The runner is released from a manual-continue wait before teardown, so a script paused on
      // this menu can go on.
      DirectorScriptRunner.Get.Notify_ManualContinue();
      base.Destroy ();
    }
    public override void OnClick_Close (tk2dUIItem pItem)
    {
      Close();
    }
    /// <summary>
    /// Hides the skip button and replaces it with a OK button that closes the menu when tapped.
    /// </summary>
    public void ShowOKButton()
    {
      // The button is created only once, so repeated script calls do not stack duplicate buttons.
      if (null == GetButton("Button_Confirm"))
      {
        MTLTK2D.Get.PushRenderLayer(m_iScriptedPresentationRenderLayer);
        // ShowOKButton uses the popup config - it's only supposed to be used by popups. This screen, however,
        // uses the 2d config.
        CreateButton("Button_Confirm", JSONData.Get.Menus_TK2D.Blank_ScriptedPresentation.ButtonConfig_Confirm, OnClick_Close);
        MTLTK2D.Get.PopRenderLayer();
      }
    }
    /// <summary>
    /// Create the background earlier, and reassigns menu depths. 
    /// </summary>
    protected void Create(string strName, int iMinDepth, int iDepth_Global_TouchInterceptor, JSON_AssetMap_TK2D.JSON_MenuConfig pMenuConfig,
                          JSON_AssetMap_TK2D.JSON_Menu_ScriptedPresentationConfig pScriptedPresentationConfig)
    {
      // This variant uses layer 9 instead of the base class's 8. It is set before both the menu
      // creation and the presentation so both draw on it.
      m_iScriptedPresentationRenderLayer = 9;
      MTLTK2D.Get.PushRenderLayer(m_iScriptedPresentationRenderLayer);
      Create(strName, iMinDepth, iDepth_Global_TouchInterceptor, pMenuConfig);
      MTLTK2D.Get.PopRenderLayer();
      // The presentation starts only after the base menu exists, because visuals attach under
      // PositionParent.
      CreateScriptedPresentation(pScriptedPresentationConfig);
    }
  }
}
