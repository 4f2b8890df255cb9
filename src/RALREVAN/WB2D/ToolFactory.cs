/*
 * Abstract 2D tool factory that builds this namespace's context menus for placing objects,
 * interacting with objects and restoring buildings. Its methods and Get are declared new, so they
 * are used only when a caller holds the factory as this 2D type; a caller holding
 * RALREVAN.WB.ToolFactory reaches the base members. A concrete subclass must supply the
 * interact-with-object menu.
 */
using System.IO; // filesizes
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.Util;
using RALREVAN.WB;

#region ToolFactory

namespace RALREVAN.WB2D
{
    //--------------------------------------------------------
    public abstract class ToolFactory : RALREVAN.WB.ToolFactory
    {
        /// <summary>
        /// Shared instance, set by the constructor; the finalizer clears it only if no later
        /// instance has replaced it. The most recent instance wins.
        /// </summary>
        private static ToolFactory s_instance;
        public static new ToolFactory Get { get { return s_instance; } }
        public ToolFactory() { s_instance = this; }
        ~ToolFactory() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
        //--------------------------------------------------------
        public virtual new ToolContextMenu_PlaceObject CreateToolContextMenu_PlaceObject(Tool_PlaceObject pTool, bool bAllowFlip, bool bAllowCycleArt, bool bDisableCycleArt, bool bAllowSell, bool bAllowStore)
        {
            return new ToolContextMenu_PlaceObject(pTool, bAllowFlip, bAllowCycleArt, bDisableCycleArt, bAllowSell, bAllowStore);
        }
        //--------------------------------------------------------
        public abstract ToolContextMenu_InteractWithObject CreateToolContextMenu_InteractWithObject(Tool_InteractWithObject pTool);
        //--------------------------------------------------------
        public virtual new ToolContextMenu_RestoreBuilding CreateToolContextMenu_RestoreBuilding(Tool_RestoreBuilding pTool, bool bAllowFlip)
        {
            return new ToolContextMenu_RestoreBuilding(pTool, bAllowFlip);
        }
    }
}

#endregion
