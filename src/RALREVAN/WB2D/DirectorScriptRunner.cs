/*
 * Adds 2D director script commands for tutorial arrows and camera focus on top of the base runner.
 * Each command reads its named parameters from the script, parses them and runs a coroutine.
 * Camera moves go through WorldView's scale-and-move coroutine. The latest constructed runner is
 * exposed through Get.
 */
namespace RALREVAN.WB2D
{
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using RALREVAN.WB;
    using RALREVAN.Util;
    using RALREVAN.TK2D;

    public class DirectorScriptRunner : RALREVAN.WB.DirectorScriptRunner
    {
        // Statics
        private static DirectorScriptRunner s_instance = null;

        static DirectorScriptRunner()
        {

        }

        public static DirectorScriptRunner Get
        {
            get { return s_instance; }
        }

        public DirectorScriptRunner()
        {
            s_instance = this;
        }

        ~DirectorScriptRunner()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }


        // Methods
        protected override void BuildCommandList()
        {
            // Base commands are registered first, then the 2D ones. Each registration lists the
            // parameter keys the command reads.
            base.BuildCommandList();

		    RegisterCommand("ShowTutorialArrow", RunDirectorCommand_ShowTutorialArrow, true, "Location", "Direction", "Fulfill");
		    RegisterCommand("HideTutorialArrow", RunDirectorCommand_HideTutorialArrow, false);

            RegisterCommand("FocusAndZoomOnWorldObject_WaitForFinish", RunDirectorCommand_FocusAndZoomOnWorldObject, true, "WorldObjectID", "InstanceID", "SeekContext", "OffsetGridKey", "ZoomLevel");
            RegisterCommand("FocusAndZoomOnGridLocation_WaitForFinish", RunDirectorCommand_FocusAndZoomOnGridLocation, true, "GridLocation", "SeekContext");
        }

        /// <summary>
        /// The zoom level is converted to a world scale. The target is the object's grid location
        /// plus the grid offset looked up by key.
        /// </summary>
        protected IEnumerator Handle_FocusAndZoomOnWorldObject(WorldObject pWorldObject, string strSeekContext, string strOffsetGridKey, float fZoomLevel)
        {
            float fEndScale = WorldView.Get.GetWorldScaleFromZoomLevel(fZoomLevel);
            Vector2 vGridLocation = pWorldObject.GridLocation.ToV2() + GetGridPosition(strOffsetGridKey);
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(WorldView.Get.Handle_ScaleAndMoveToLocation(fEndScale, vGridLocation, strSeekContext), string.Empty));
        }

        protected IEnumerator Handle_FocusAndZoomOnGridLocation(Vector2 vGridLocation, string strSeekContext)
        {
            // Focusing on a grid location always zooms to the maximum world scale from tuning
            // data.
            float fEndScale = JSONData.Get.Tuning_WB.WorldView.MaxWorldScale.Float;
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(WorldView.Get.Handle_ScaleAndMoveToLocation(fEndScale, vGridLocation, strSeekContext), string.Empty));
        }

        /// <summary>
        /// Starts the camera move without waiting on it, then, if asked, polls once per end of
        /// frame until the move finishes. When bQuitOnSkipFlag is set and SkipFlag turns on, the
        /// move is cancelled and the wait ends early. The quick director script debug option
        /// replaces the seek context with "Quick".
        /// </summary>
        protected override IEnumerator Handle_FocusViewLocation(Vector2 vEndGridLocation, string strSeekContext, bool bWaitForSettle, float fZoomLevel, bool bQuitOnSkipFlag, Vector2? vScreenRatio = null)
        {
            if (RALREVAN.TK2D.DebugOptions.Get.QuickDirectorScript)
            {
                strSeekContext = "Quick";
            }

            float fEndScale = WorldView.Get.GetWorldScaleFromZoomLevel(fZoomLevel);
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(WorldView.Get.Handle_ScaleAndMoveToLocation(fEndScale, vEndGridLocation, strSeekContext, false, vScreenRatio), string.Empty));

            if (bWaitForSettle)
            {
                while (true)
                {
                    if (bQuitOnSkipFlag && SkipFlag)
                    {
                        WorldView.Get.Cancel_ScaleAndMoveToLocation();
                        break;
                    }
                    if (!WorldView.Get.IsHandling_ScaleAndMoveToLocation())
                    {
                        break;
                    }
                    yield return CoroutineCaches.EndOfFrame;
                }
            }
        }

        private IEnumerator RunDirectorCommand_ShowTutorialArrow(Dictionary<byte, string> parameters, string strFileAndScript)
        {
		    string strLocationContext = GetParameter(parameters, "Location", strFileAndScript);
		    string strDirection = GetParameter(parameters, "Direction", strFileAndScript);
		    string strFulfillContext = GetParameter(parameters, "Fulfill", strFileAndScript);

		    // Enum.Parse is case-sensitive and throws if the direction text names no
		    // PointDirection member.
		    TutorialArrow.PointDirection ePointDirection = (TutorialArrow.PointDirection)System.Enum.Parse(typeof(TutorialArrow.PointDirection), strDirection);
		    TutorialArrowManager.Get.ShowArrow(strLocationContext, ePointDirection, strFulfillContext);

		    // The command does not finish until the arrow's action is fulfilled, checked once per
		    // frame.
		    while (!TutorialArrowManager.Get.WasActionFulfilled())
		    {
			    yield return CoroutineCaches.NextFrame;
                
		    }
        }

        private IEnumerator RunDirectorCommand_HideTutorialArrow(Dictionary<byte, string> parameters, string strFileAndScript)
        {
		    TutorialArrowManager.Get.HideArrow();

		    yield break;
        }

        private IEnumerator RunDirectorCommand_FocusAndZoomOnWorldObject(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strWorldObjectID = GetParameter(parameters, "WorldObjectID", strFileAndScript);
            // InstanceID is required: int.Parse throws if it is null or not a whole number. A
            // missing ZoomLevel falls back to 0.
            int iInstanceID = int.Parse(GetParameter(parameters, "InstanceID", strFileAndScript));
            string strSeekContext = GetParameter(parameters, "SeekContext", strFileAndScript);
            string strOffsetGridKey = GetParameter(parameters, "OffsetGridKey", strFileAndScript);
            string strZoomLevel = GetParameter(parameters, "ZoomLevel", strFileAndScript);
            float fZoomLevel = (strZoomLevel == null) ? 0.0f : float.Parse(strZoomLevel);

            WorldObject pWorldObject = GetWorldObject(strWorldObjectID, iInstanceID);

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_FocusAndZoomOnWorldObject(pWorldObject, strSeekContext, strOffsetGridKey, fZoomLevel), string.Empty));
        }

        private IEnumerator RunDirectorCommand_FocusAndZoomOnGridLocation(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strLocation = GetParameter(parameters, "GridLocation", strFileAndScript);
            string strSeekContext = GetParameter(parameters, "SeekContext", strFileAndScript);

            // The location text is split into parts, and the first two are parsed as integer x and
            // y, so parts "12" and "7" give (12, 7). Fewer than two parts, or parts that are not
            // integers, throw.
            string[] ary_strLocation = RALREVAN.Util.Text.GetStringArray(strLocation);
            Vector2 vGridLocation = new Vector2(int.Parse(ary_strLocation[0]), int.Parse(ary_strLocation[1]));

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_FocusAndZoomOnGridLocation(vGridLocation, strSeekContext), string.Empty));

        }

    }

}
