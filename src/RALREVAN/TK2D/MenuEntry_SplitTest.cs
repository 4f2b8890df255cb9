/*
 * Builds one row of a scrollable menu that shows a single input file's key, variant string, source
 * type and path. The constructor does all the work: it creates the entry, registers it with the
 * menu, applies the configured background, fills four named text fields and tints the background
 * by where the file came from.
 */
using System;
using System.Linq;

namespace RALREVAN.TK2D
{
    public class MenuEntry_SplitTest : MenuEntry_Base
    {
        #region Construction
        public MenuEntry_SplitTest(ScrollableMenu pScrollableMenu
            , InputFileManager.FileInfo pFileInfo)
        {
            JSON_Menus_TK2D.JSON_SplitTest pTextConfigs = JSONData.Get.Menus_TK2D.SplitTest;

            // Basic
            {
                // Entries.Count is read before AddEntry(this) below, so it equals the number of
                // entries already in the menu when this one is created.
                Create(pScrollableMenu, pScrollableMenu.ScrollableMenuConfig
                    , pScrollableMenu.ContentObject, pScrollableMenu.Entries.Count, 2);

                pScrollableMenu.AddEntry(this);
            }

            // Background display
            {
                SetBackgroundAsset(pTextConfigs.EntryConfig.Asset_EntryBackground
                    , pTextConfigs.EntryConfig.Border_EntryBackground
                    , State.ALL);
            }

            // Texts
            {
                SetText("FileKey", pTextConfigs.EntryConfig.TextConfig_FileKey, pFileInfo.FileKey);
                SetText("Location", pTextConfigs.EntryConfig.TextConfig_Location, pFileInfo.VariantString);

                SetText("SourceType", pTextConfigs.EntryConfig.TextConfig_SourceType
                    , pFileInfo.SourceType.ToString());

                SetText("Path", pTextConfigs.EntryConfig.TextConfig_Path, pFileInfo.Path);
            }

            // A source type with no case here leaves whatever colour the background already had.
            // Packaged files get white, deploy-test files orange, downloaded files red and
            // previously downloaded files green.
            switch (pFileInfo.SourceType)
            {
                case InputFileManager.FileInfo.t_SourceType.Resources_Packaged:
                    this.SetBackgroundColor(UnityEngine.Color.white, State.ALL);
                    break;
                case InputFileManager.FileInfo.t_SourceType.Resources_DeployTest:
                    this.SetBackgroundColor(new UnityEngine.Color(1f, 0.64f, 0f), State.ALL);
                    break;
                case InputFileManager.FileInfo.t_SourceType.DownloadedFromServer:
                    this.SetBackgroundColor(UnityEngine.Color.red, State.ALL);
                    break;
                case InputFileManager.FileInfo.t_SourceType.PreviouslyDownloaded:
                    this.SetBackgroundColor(UnityEngine.Color.green, State.ALL);
                    break;
            }
        }
        #endregion Construction
    }// End of Class.
}// End of Namespace.
