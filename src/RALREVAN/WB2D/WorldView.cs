using System.Collections;
using UnityEngine;
using RALREVAN.TK2D;
using RALREVAN.WB;

namespace RALREVAN.WB2D
{
    /// <summary>
    /// The 2D camera over the world grid. Every world view hangs under RootObject, whose local
    /// position is the pan offset and whose scale is the world scale: a grid location maps to a
    /// world position by the grid block spacing, and from there to a screen position through the
    /// root's offset and scale.
    /// </summary>
    public class WorldView : RALREVAN.WB.WorldView
    {
        #region static Get

        private static WorldView s_instance;

        public WorldView()
        {
            s_instance = this;
        }

        public static new WorldView Get
        {
            get { return s_instance; }
        }

        ~WorldView()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        #endregion

        #region Members

        private GameObject          m_pRootObject;

        private Vector2             m_vOrigin;
        private Vector2             m_vSpacingX;
        private Vector2             m_vSpacingY;
        private float               m_fDeterminant;
        private float               m_fVerticalPixelsPerGridHeight;
        private Vector2             m_vScreenSize;

        private Vector2?            m_vSeekGridLocation;
        private string              m_strSeekContext;
        private Progressor_0to1     m_pSeekProgressor;
        private float               m_fSeekInitialDistance;

        /// <summary>
        /// Each scale-and-move takes the next ID; a running one ends as soon as the ID it started
        /// with is no longer the current one, so a newer move or a cancel stops it.
        /// </summary>
        private int                 m_iScaleAndMoveID;
        private bool                m_bHandlingScaleAndMove;
        private bool                m_bScaleAndMoveInterruptable;

        #endregion

        #region GameComponent

        /// <summary>
        /// Reads the grid block spacing and origin of the world; the view itself is built by
        /// Create.
        /// </summary>
        public override void Initialize()
        {
            m_vOrigin       = JSONData.Get.ScreenPositions_WB.World.Pos_Origin.V2;
            m_vSpacingX     = JSONData.Get.ScreenPositions_WB.World.SpacingX_GridBlock.V2;
            m_vSpacingY     = JSONData.Get.ScreenPositions_WB.World.SpacingY_GridBlock.V2;
            m_fDeterminant  = m_vSpacingX.x * m_vSpacingY.y - m_vSpacingY.x * m_vSpacingX.y;

            // A unit of height is the vertical screen length of a grid step stood upright: the
            // step's length on the ground, foreshortened by the angle the tiles are seen at.
            float fAngle = Mathf.Asin(Mathf.Abs(m_vSpacingY.y / m_vSpacingY.x));
            m_fVerticalPixelsPerGridHeight = Mathf.Abs(m_vSpacingX.x) * Mathf.Sqrt(2f) * Mathf.Cos(fAngle);

            m_vScreenSize = RALREVAN.TK2D.JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen_Landscape.V2;
        }

        /// <summary>
        /// Builds the root at the default world scale, centred on the middle of the map. A second
        /// call keeps the existing root.
        /// </summary>
        public void Create()
        {
            if (m_pRootObject == null)
            {
                m_pRootObject = MTLTK2D.Get.CreateEmptyGameObject("World View", null);
                m_pFloatingWorldTextRoot = MTLTK2D.Get.CreateEmptyGameObject("Floating World Text", m_pRootObject);

                SetRootScale(JSONData.Get.Tuning_WB.WorldView.DefaultWorldScale.Float);
                CenterView(new Vector2(WorldMap.Get.SizeX / 2f, WorldMap.Get.SizeY / 2f));
            }
        }

        public void Shutdown()
        {
            DisableSeek();
            Cancel_ScaleAndMoveToLocation();
            StopAllTrackedCoroutines();

            MTLTK2D.SafeDestroy(ref m_pFloatingWorldTextRoot);
            MTLTK2D.SafeDestroy(ref m_pRootObject);
        }

        public override bool Created
        {
            get { return m_pRootObject != null; }
        }

        public GameObject RootObject
        {
            get { return m_pRootObject; }
        }

        /// <summary>
        /// Moves a running seek on by one frame: the view is panned just enough to leave the eased
        /// share of the starting distance still to go, and the seek ends once its time is up.
        /// </summary>
        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);

            if (m_pRootObject == null || m_vSeekGridLocation == null)
            {
                return;
            }

            m_pSeekProgressor.Update(fDeltaTime);

            JSON_Tuning_WB.Tuning_WorldView.Tuning_WorldView_Seeking pSeeking = JSONData.Get.Tuning_WB.WorldView.SeekContexts[m_strSeekContext];
            float fProgress = RALREVAN.Util.Math.MapToSinusoid(m_pSeekProgressor.Progress, pSeeking.SeekExponent, pSeeking.SinusoidShape);

            Vector2 vDifference = GetScreenCenter() - GetScreenPositionFromGridLocation(m_vSeekGridLocation.Value);
            float fDistance = vDifference.magnitude;
            float fRemainingDistance = m_fSeekInitialDistance * (1f - fProgress);

            if (m_pSeekProgressor.Finished || fRemainingDistance <= 0f)
            {
                TranslateRoot(vDifference);
                DisableSeek();
            }
            else if (fDistance > fRemainingDistance)
            {
                TranslateRoot(vDifference * ((fDistance - fRemainingDistance) / fDistance));
            }

            EventHandler.Get.Notify_WorldViewChanged();
        }

        #endregion

        #region Grid, world and screen

        public Vector2 GetOrigin()
        {
            return m_vOrigin;
        }

        public Vector2 GetWorldDisplacementFromGridDisplacement(Vector2 vGridDisplacement)
        {
            return vGridDisplacement.x * m_vSpacingX + vGridDisplacement.y * m_vSpacingY;
        }

        public Vector2 GetPixelDisplacementFromGridDisplacement(Vector2 vGridDisplacement)
        {
            return GetWorldDisplacementFromGridDisplacement(vGridDisplacement);
        }

        public Vector2 GetWorldPositionFromGridLocation(Vector2 vGridLocation)
        {
            return m_vOrigin + GetWorldDisplacementFromGridDisplacement(vGridLocation);
        }

        public Vector2 GetWorldPositionFromScreenPosition(Vector2 vScreenPosition)
        {
            return (vScreenPosition - GetRootOffset()) / GetWorldScale();
        }

        public override Vector2 GetScreenPositionFromGridLocation(Vector2 vGridLocation)
        {
            return GetRootOffset() + GetWorldScale() * GetWorldPositionFromGridLocation(vGridLocation);
        }

        public override Vector2 GetPreciseGridLocationFromScreenPosition(Vector2 vScreenPosition)
        {
            return GetGridDisplacementFromWorldDisplacement(GetWorldPositionFromScreenPosition(vScreenPosition) - m_vOrigin);
        }

        public Vector2i GetGridLocationFromScreenPosition(Vector2 vScreenPosition)
        {
            return GetPreciseGridLocationFromScreenPosition(vScreenPosition).ToV2I();
        }

        public Vector2 GetPreciseGridLocationAtCenterOfView()
        {
            return GetPreciseGridLocationFromScreenPosition(GetScreenCenter());
        }

        /// <summary>
        /// The screen length of a grid offset, at the current world scale unless that is ignored.
        /// </summary>
        public Vector2 GetScreenPixelOffsetFromGridOffset(Vector2 vGridOffset, bool bIgnoreWorldScale = false)
        {
            Vector2 vPixelOffset = GetWorldDisplacementFromGridDisplacement(vGridOffset);
            return bIgnoreWorldScale ? vPixelOffset : vPixelOffset * GetWorldScale();
        }

        public Vector2 GetGridOffsetFromScreenPixelOffset(Vector2 vPixelOffset, bool bIgnoreWorldScale = false)
        {
            return GetGridDisplacementFromWorldDisplacement(bIgnoreWorldScale ? vPixelOffset : vPixelOffset / GetWorldScale());
        }

        public Vector2 GetPixelOffsetForGridHeightOffset(float fGridHeightOffset)
        {
            return new Vector2(0f, m_fVerticalPixelsPerGridHeight * fGridHeightOffset);
        }

        /// <summary>
        /// The height of a marker above its ground marker, from how far above it the marker is
        /// drawn.
        /// </summary>
        public override float GetGridHeight(Vector2 vGridOffset_Ground, Vector2 vGridOffset_InAir)
        {
            Vector2 vPixelOffset = GetWorldDisplacementFromGridDisplacement(vGridOffset_InAir - vGridOffset_Ground);
            return vPixelOffset.y / m_fVerticalPixelsPerGridHeight;
        }

        public override float GetInverseWorldTextScale()
        {
            return 1f / GetWorldScale();
        }

        private Vector2 GetGridDisplacementFromWorldDisplacement(Vector2 vWorldDisplacement)
        {
            return new Vector2((vWorldDisplacement.x * m_vSpacingY.y - vWorldDisplacement.y * m_vSpacingY.x) / m_fDeterminant,
                               (vWorldDisplacement.y * m_vSpacingX.x - vWorldDisplacement.x * m_vSpacingX.y) / m_fDeterminant);
        }

        #endregion

        #region Scale

        public float GetWorldScale()
        {
            return m_pRootObject.transform.localScale.x;
        }

        /// <summary>
        /// Zoom level 0 is the smallest world scale and 1 the largest.
        /// </summary>
        public float GetWorldScaleFromZoomLevel(float fZoomLevel)
        {
            return RALREVAN.Util.Math.GetInterpolatedValue(JSONData.Get.Tuning_WB.WorldView.MinWorldScale.Float,
                                                           JSONData.Get.Tuning_WB.WorldView.MaxWorldScale.Float,
                                                           fZoomLevel, false);
        }

        /// <summary>
        /// Scales the world about the centre of the screen.
        /// </summary>
        public void SetWorldScale(float fScale)
        {
            SetScaleAboutScreenPosition(fScale, GetScreenCenter());
            EventHandler.Get.Notify_WorldViewChanged();
        }

        /// <summary>
        /// The pinch gives the scale it wants; it is held between the smallest and largest world
        /// scale, and the point under the fingers stays where it is.
        /// </summary>
        public void ApplyTouchPinch(float fScale, Vector2 vTouchCenter)
        {
            InterruptForTouch();

            float fCappedScale = Mathf.Clamp(fScale, JSONData.Get.Tuning_WB.WorldView.MinWorldScale.Float, JSONData.Get.Tuning_WB.WorldView.MaxWorldScale.Float);
            SetScaleAboutScreenPosition(fCappedScale, vTouchCenter);
        }

        /// <summary>
        /// Moves the world scale to fScale about the centre of the screen over fTime, along the
        /// named inspector curve.
        /// </summary>
        public IEnumerator SetZoomScale(float fScale, float fTime, string strAnimationCurve)
        {
            AnimationCurve pCurve = InspectorTuning.Get.GetCurve(strAnimationCurve);
            float fStartScale = GetWorldScale();
            float fElapsedTime = 0f;

            while (m_pRootObject != null)
            {
                fElapsedTime += RALREVANEngine.Get.DeltaTime;
                float fRatio = fTime > 0f ? Mathf.Clamp01(fElapsedTime / fTime) : 1f;

                SetScaleAboutScreenPosition(RALREVAN.Util.Math.GetInterpolatedValue(fStartScale, fScale, pCurve.Evaluate(fRatio), false), GetScreenCenter());
                EventHandler.Get.Notify_WorldViewChanged();

                if (fRatio >= 1f)
                {
                    yield break;
                }
                yield return CoroutineCaches.NextFrame;
            }
        }

        #endregion

        #region Move

        public override void ApplyTouchDisplacement(Vector2 vTouchDisplacement)
        {
            InterruptForTouch();
            TranslateRoot(vTouchDisplacement);
        }

        /// <summary>
        /// Puts the grid location in the middle of the screen at once.
        /// </summary>
        public void CenterView(Vector2 vGridLocation)
        {
            MoveGridLocationToScreenPosition(vGridLocation, GetScreenCenter());
            EventHandler.Get.Notify_WorldViewChanged();
        }

        /// <summary>
        /// Starts panning the grid location to the middle of the screen at the current scale. With
        /// bNewSeek false, a seek already under way keeps its timing and only takes the new target.
        /// </summary>
        public override void SeekToGridLocation(Vector2 vGridLocation, bool bNewSeek, string strSeekContext)
        {
            m_vSeekGridLocation = vGridLocation;
            m_strSeekContext = strSeekContext;

            if (bNewSeek || m_pSeekProgressor == null)
            {
                m_pSeekProgressor = new Progressor_0to1(JSONData.Get.Tuning_WB.WorldView.SeekContexts[strSeekContext].SeekTime);
                m_fSeekInitialDistance = (GetScreenCenter() - GetScreenPositionFromGridLocation(vGridLocation)).magnitude;
            }
        }

        public override void SeekToWorldObject(WorldObject pWorldObject, bool bNewSeek, string strSeekContext)
        {
            SeekToGridLocation(GameUtility.GetWorldObjectCenterGridPosition(pWorldObject), bNewSeek, strSeekContext);
        }

        public override IEnumerator SeekToGridLocationAndWaitForSettle(Vector2 vGridLocation, bool bNewSeek, string strSeekContext, bool bInterruptable = true)
        {
            TouchBlocker pTouchBlocker = null;
            if (!bInterruptable)
            {
                pTouchBlocker = new TouchBlocker();
                pTouchBlocker.BlockTouch(false);
            }

            SeekToGridLocation(vGridLocation, bNewSeek, strSeekContext);
            while (IsSeeking(strSeekContext))
            {
                yield return CoroutineCaches.NextFrame;
            }

            if (pTouchBlocker != null)
            {
                pTouchBlocker.UnblockTouch();
            }
        }

        public override IEnumerator SeekToWorldObjectAndWaitForSettle(WorldObject pWorldObject, bool bNewSeek, string strSeekContext, bool bInterruptable = true)
        {
            return SeekToGridLocationAndWaitForSettle(GameUtility.GetWorldObjectCenterGridPosition(pWorldObject), bNewSeek, strSeekContext, bInterruptable);
        }

        /// <summary>
        /// A null or empty context matches a seek of any context.
        /// </summary>
        public bool IsSeeking(string strSeekContext = null)
        {
            if (!string.IsNullOrEmpty(strSeekContext) && m_strSeekContext != strSeekContext)
            {
                return false;
            }
            return m_vSeekGridLocation != null;
        }

        public override void DisableSeek()
        {
            m_vSeekGridLocation = null;
            m_pSeekProgressor = null;
        }

        /// <summary>
        /// A double tap returns the world to its default scale about the tapped location.
        /// </summary>
        public override void ApplyDoubleTap(Vector2 vTouchGridLocation)
        {
            JSON_Tuning_WB.Tuning_WorldView.JSON_WorldView_ScaleReset pScaleReset = JSONData.Get.Tuning_WB.WorldView.ScaleReset;
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_ScaleAndMove(JSONData.Get.Tuning_WB.WorldView.DefaultWorldScale.Float, vTouchGridLocation, GetScreenCenter(), true,
                                                                                 pScaleReset.Time_Move, pScaleReset.Exponent_Move, pScaleReset.SinusoidShape), string.Empty));
        }

        /// <summary>
        /// Eases the world to fEndScale while bringing the grid location to the point of the screen
        /// given as a share of its size (the middle when vScreenRatio is null), over the seek
        /// context's time. An interruptable move ends when the player pans or pinches.
        /// </summary>
        public IEnumerator Handle_ScaleAndMoveToLocation(float fEndScale, Vector2 vGridLocation, string strSeekContext, bool bInterruptable = true, Vector2? vScreenRatio = null)
        {
            JSON_Tuning_WB.Tuning_WorldView.Tuning_WorldView_Seeking pSeeking = JSONData.Get.Tuning_WB.WorldView.SeekContexts[strSeekContext];
            Vector2 vScreenPosition = vScreenRatio == null ? GetScreenCenter() : Vector2.Scale(vScreenRatio.Value, m_vScreenSize);

            return Handle_ScaleAndMove(fEndScale, vGridLocation, vScreenPosition, bInterruptable, pSeeking.SeekTime, pSeeking.SeekExponent, pSeeking.SinusoidShape);
        }

        public void ScaleAndMoveToLocation(float fEndScale, Vector2 vGridLocation, string strSeekContext)
        {
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_ScaleAndMoveToLocation(fEndScale, vGridLocation, strSeekContext), string.Empty));
        }

        public bool IsHandling_ScaleAndMoveToLocation()
        {
            return m_bHandlingScaleAndMove;
        }

        public void Cancel_ScaleAndMoveToLocation()
        {
            ++m_iScaleAndMoveID;
            m_bHandlingScaleAndMove = false;
        }

        private IEnumerator Handle_ScaleAndMove(float fEndScale, Vector2 vGridLocation, Vector2 vScreenPosition, bool bInterruptable,
                                                float fTime, float fExponent, RALREVAN.Util.Math.SinusoidShape eShape)
        {
            DisableSeek();

            int iID = ++m_iScaleAndMoveID;
            m_bHandlingScaleAndMove = true;
            m_bScaleAndMoveInterruptable = bInterruptable;

            float fStartScale = GetWorldScale();
            Vector2 vStartGridLocation = GetPreciseGridLocationFromScreenPosition(vScreenPosition);
            Progressor_0to1 pProgressor = new Progressor_0to1(fTime);

            while (iID == m_iScaleAndMoveID && m_pRootObject != null)
            {
                pProgressor.Update(RALREVANEngine.Get.DeltaTime);
                float fProgress = fTime > 0f ? RALREVAN.Util.Math.MapToSinusoid(pProgressor.Progress, fExponent, eShape) : 1f;

                SetRootScale(RALREVAN.Util.Math.GetInterpolatedValue(fStartScale, fEndScale, fProgress, true));
                MoveGridLocationToScreenPosition(RALREVAN.Util.Math.GetInterpolatedVectorPosition(vStartGridLocation, vGridLocation, fProgress, true), vScreenPosition);
                EventHandler.Get.Notify_WorldViewChanged();

                if (fTime <= 0f || pProgressor.Finished)
                {
                    m_bHandlingScaleAndMove = false;
                    yield break;
                }
                yield return CoroutineCaches.NextFrame;
            }
        }

        #endregion

        #region Internal

        private Vector2 GetScreenCenter()
        {
            return 0.5f * m_vScreenSize;
        }

        private Vector2 GetRootOffset()
        {
            Vector3 vPosition = m_pRootObject.transform.localPosition;
            return new Vector2(vPosition.x, vPosition.y);
        }

        private void TranslateRoot(Vector2 vDisplacement)
        {
            Vector3 vPosition = m_pRootObject.transform.localPosition;
            m_pRootObject.transform.localPosition = new Vector3(vPosition.x + vDisplacement.x, vPosition.y + vDisplacement.y, vPosition.z);
        }

        private void SetRootScale(float fScale)
        {
            m_pRootObject.transform.localScale = new Vector3(fScale, fScale, 1f);
        }

        private void SetScaleAboutScreenPosition(float fScale, Vector2 vScreenPosition)
        {
            Vector2 vWorldPosition = GetWorldPositionFromScreenPosition(vScreenPosition);
            SetRootScale(fScale);
            TranslateRoot(vScreenPosition - (GetRootOffset() + fScale * vWorldPosition));
        }

        private void MoveGridLocationToScreenPosition(Vector2 vGridLocation, Vector2 vScreenPosition)
        {
            TranslateRoot(vScreenPosition - GetScreenPositionFromGridLocation(vGridLocation));
        }

        /// <summary>
        /// The player's own pan or pinch ends a seek and any scale-and-move that allows it.
        /// </summary>
        private void InterruptForTouch()
        {
            DisableSeek();
            if (m_bHandlingScaleAndMove && m_bScaleAndMoveInterruptable)
            {
                Cancel_ScaleAndMoveToLocation();
            }
        }

        #endregion
    }
}
