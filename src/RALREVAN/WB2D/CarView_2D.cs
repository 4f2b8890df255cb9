/*
 * Draws one car in the 2D world as layered TK2D sprites under its own root object: a body sprite
 * and, when the spec provides them, wheel, shadow, brake and turn-signal sprites, plus an optional
 * glow and special-bounce presentations. The sprites are created by UpdateSprite on the first real
 * change of facing direction, so SetFacingDirection must run before the per-frame update, spawn
 * animations or ShowCarID touch the body sprite. SetGridLocation stores the world position and
 * re-sorts depth from the world object under a sample point of the car. UpdateUsingSpeedRatio then
 * offsets the sprites by a sine bounce scaled per road material, sets the wheel animation speed
 * and blinks the turn signal. Every root hangs under one static "Vehicles" object, which the first
 * instance creates.
 */
using RALREVAN.TK2D;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RALREVAN.WB2D
{
    public class CarView_2D : WB.CarView
    {
        #region Internal Data
        /// <summary>
        /// Body sprite. It stays null until the first UpdateSprite call, and the debug ID label is
        /// parented to its transform.
        /// </summary>
        private tk2dSprite m_pSprite = null;
        private GameObject m_pRootObject = null;

        /// <summary>
        /// Set only by the Car constructor. The per-frame update, wheel placement and turn-state
        /// sprite choice read its location, braking and turning state, so those paths need a view
        /// that was built from a car.
        /// </summary>
        private RALREVAN.WB.Car m_pCar = null;

        private WB.CarSpec m_pSpec = null;
        /// <summary>
        /// Starts at zero, so the first non-zero direction always passes the change test in
        /// SetFacingDirection and builds the sprites.
        /// </summary>
        private Vector2 m_vCurrentDirection;
        /// <summary>
        /// World position from SetGridLocation, without bounce; each per-frame bounce offset is
        /// measured from it.
        /// </summary>
        private Vector2 m_vCurrentLocation;

        /// <summary>
        /// Spec art prefix plus direction suffix. The shadow, brake and turn sprite names append
        /// _Shadow, _Brake, _LeftTurn or _RightTurn to it.
        /// </summary>
        private string m_strCurrentRootSprite;

        /// <summary>
        /// Seconds left in the current on or off blink phase, counted down by
        /// UpdateUsingSpeedRatio.
        /// </summary>
        private float m_fTurnSignalInterval;
        private bool m_bTurnSignalOn;

        private RALREVANText m_pText_CarID = null;
        /// <summary>
        /// The spec's unique ID, extended with the shown ID while the debug label is up.
        /// </summary>
        private string m_strCarViewID;
        /// <summary>
        /// Debug marker that exists only between ShowCarID and HideCarID.
        /// </summary>
        private tk2dSlicedSprite m_pPositionVis = null;

        /// <summary>
        /// Shared parent for every car view's root. DestroyImpl does not destroy it.
        /// </summary>
        private static GameObject s_pGameObject_VehicleRoot = null;

        private tk2dSprite m_pWheelSprite = null;
	    private tk2dSprite m_pShadowSprite = null; 
	    private tk2dSprite m_pBrakeSprite = null; 
        private tk2dSprite m_pTurnSignalSprite = null;
        /// <summary>
        /// Looping wheel clip, rebuilt on every sprite update that finds wheel frames.
        /// </summary>
        private tk2dSpriteAnimationClip m_pAnimClip = null;
        
        /// <summary>
        /// Phase fed to Mathf.Sin. Because the absolute value is taken, the bounce repeats every π
        /// of timer.
        /// </summary>
        private float m_fBounceTimer = 0;

        private RALREVANVisual2D m_pSprite_Glow = null;
        private Asset_Presentation m_pGlowPresentation = null;
        private List<Asset_Presentation> m_lst_pSpecialBounce = new List<Asset_Presentation>();

        /// <summary>
        /// The one running spawn or put-away scale animation. It is stopped before a new one starts
        /// and on destroy.
        /// </summary>
        private IEnumerator m_pAnimationCoroutine = null;

        #endregion

        #region Public Interface
        /// <summary>
        /// Chains to the spec constructor first, so the root object already exists when m_pCar is
        /// assigned.
        /// </summary>
        public CarView_2D(WB.Car pCar) : this(pCar.Spec)
        {
            m_pCar = pCar;
        }

        public CarView_2D(WB.CarSpec pSpec)
        {
            if (s_pGameObject_VehicleRoot == null)
            {
                // Parented to the world view's root.
                s_pGameObject_VehicleRoot = MTLTK2D.Get.CreateEmptyGameObject("Vehicles", WorldView.Get.RootObject);
            }
            // Each view gets its own root under the shared one; Show, Hide and DestroyImpl act on
            // it.
            m_pRootObject = MTLTK2D.Get.CreateEmptyGameObject("Root", s_pGameObject_VehicleRoot);

            m_pSpec = pSpec;

            m_vCurrentDirection = Vector2.zero;
            m_strCarViewID = m_pSpec.UniqueCarID;
        }

        public string CarViewID { get { return m_strCarViewID; } }

        public override void SetGridLocation(Vector2 vGridLocation)
        {
            // Adds the spec's view offset in grid units before converting. The depth pass below
            // still receives the raw grid location.
            Vector2 vWorldPosition = WorldView.Get.GetWorldPositionFromGridLocation(vGridLocation + m_pSpec.GridOffsetForView);
                m_vCurrentLocation = vWorldPosition;
                // The sprite itself is not moved here; UpdateUsingSpeedRatio places it from
                // m_vCurrentLocation each frame.
                RefreshSortingDepth(vGridLocation, m_vCurrentLocation);
            
        }

        public override void SetFacingDirection(Vector2 vDirection)
        {
            // A repeated direction is ignored, so the sprites are not rebuilt every frame. A zero
            // vector before the first real direction does nothing.
            if (vDirection != m_vCurrentDirection)
            {
                m_vCurrentDirection = vDirection;
                bool bFlipped;
                string strSpriteSuffix = WB.GameUtility.GetSuffixFromDirection(m_vCurrentDirection, m_pSpec.Angles, m_pSpec.FlippedAngles, out bFlipped);
                UpdateSprite(strSpriteSuffix, bFlipped);
            }
        }

        /// <summary>
        /// Only call this when you're destroying a View immediately before recreating it, otherwise call Hide
        /// </summary>
        public override void DestroyImpl()
        {
            // Stopped first, since the coroutine scales the transforms of the sprites destroyed
            // below.
            RALREVANEngine.Get.SafeStopCoroutine(ref m_pAnimationCoroutine);
            // The label is a child of the body sprite's transform, so it goes before the sprite.
            RALREVANEngine.SafeDestroy(ref m_pText_CarID);
            MTLTK2D.SafeDestroy(ref m_pSprite);
            MTLTK2D.SafeDestroy(ref m_pWheelSprite);
            MTLTK2D.SafeDestroy(ref m_pShadowSprite);
            MTLTK2D.SafeDestroy(ref m_pBrakeSprite);
            MTLTK2D.SafeDestroy(ref m_pTurnSignalSprite);
            // The root goes after the sprites created under it.
            MTLTK2D.SafeDestroy(ref m_pRootObject);
            RALREVANEngine.SafeDestroy(ref m_pSprite_Glow);
            RALREVANEngine.SafeDestroy(ref m_pGlowPresentation);
            RALREVANEngine.SafeDestroyAndClear(m_lst_pSpecialBounce);
        }

        /// <summary>
        /// Does nothing if a label already exists, so a new strID is ignored until HideCarID runs.
        /// The body sprite must exist, because the label is parented to it. For example,
        /// UniqueCarID "A" with strID "3" shows "A - 3".
        /// </summary>
        public void ShowCarID(string strID)
        {
            if (m_pText_CarID == null)
            {
                m_strCarViewID = m_pSpec.UniqueCarID + " - " + strID;
                m_pText_CarID = new RALREVANText(RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.TextConfig_DebugText, 0, m_pSprite.transform, MTLTK2D.Get.CurrentRenderLayer, m_strCarViewID);
                m_pText_CarID.SetPositionXY(0, 0);
                // Marker square on the car's root, sized from pedestrian-flow tuning.
                // RefreshSortingDepth keeps it on the depth sample point.
                m_pPositionVis = TK2DFactory.Get.CreateSlicedSprite(string.Empty, RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_BlackBorder_MiddleCenter, RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons, 0, m_pRootObject.transform);
                m_pPositionVis.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
                m_pPositionVis.SetPositionXY(m_vCurrentLocation);
                m_pPositionVis.SetDimensions(JSONData.Get.ScreenPositions_WB2D.PedFlowView2D.Size_Point.V2);
            }
        }

        public void HideCarID()
        {
            // Restores the plain spec ID that ShowCarID extended.
            m_strCarViewID = m_pSpec.UniqueCarID;
            RALREVANEngine.SafeDestroy<RALREVANText>(ref m_pText_CarID);
            MTLTK2D.SafeDestroy<tk2dSlicedSprite>(ref m_pPositionVis);
        }

        public void SetCarColor(Color color)
        {
            // Needs the body sprite, which exists only after the first facing direction.
            m_pSprite.SetColor(color);
        }

        #endregion

        #region IPresentationControllable implementation

        /// <summary>
        /// Finishes at once and only toggles the root's visibility; Hide mirrors it.
        /// </summary>
        public override IEnumerator Show()
        {
            if (m_pRootObject != null)
            {
                m_pRootObject.Show();
            }

            yield break;
        }

        public override IEnumerator Hide()
        {
            if (m_pRootObject != null)
            {
                m_pRootObject.Hide();
            }

            yield break;
        }

        public override void SetAlpha(float fAlpha)
        {
            if (m_pRootObject != null)
            {
                // Alpha is applied to the body sprite only; wheels, shadow and signals keep their
                // own alpha.
                m_pSprite.SetAlpha(fAlpha);
            }
        }

        #endregion

        #region CarView implementation

        public override void Handle_CarSpawn()
        {
            // The running scale animation is stopped so two curves never drive the same
            // transforms. Unlike put-away, spawn does nothing, animation or sound, before the body
            // sprite exists.
            RALREVANEngine.Get.SafeStopCoroutine(ref m_pAnimationCoroutine);
            if(m_pSprite != null)
            {
                m_pAnimationCoroutine = RALREVAN.TK2D.Utility.RunScalingAnimationCurve(JSONData.Get.Tuning_WB.Cars.Time_Scale_PutAwayCar, InspectorTuning.Get.GetCurve("CarVisual_PlaceCar"), GetActiveTransforms());
                // CarManager's tracker wraps the coroutine. The unwrapped handle is kept in
                // m_pAnimationCoroutine for later stopping.
                RALREVANEngine.Get.StartCoroutine(WB.CarManager.Get.TrackCoroutine(m_pAnimationCoroutine));

                AudioManager.Get.PlayOneShotWorldAudio(WB.AudioClipContexts.Get.BloopIn_Default, "Bloop_Default", m_vCurrentLocation.ToV2I());
            }
        }
        public override void Handle_CarPutAway()
        {
            RALREVANEngine.Get.SafeStopCoroutine(ref m_pAnimationCoroutine);
            // There is no sprite check here, and GetActiveTransforms reads the body sprite's
            // transform, so the body sprite must already exist.
            m_pAnimationCoroutine = RALREVAN.TK2D.Utility.RunScalingAnimationCurve(JSONData.Get.Tuning_WB.Cars.Time_Scale_PutAwayCar, InspectorTuning.Get.GetCurve("CarVisual_PutAwayCar"), GetActiveTransforms());
            RALREVANEngine.Get.StartCoroutine(WB.CarManager.Get.TrackCoroutine(m_pAnimationCoroutine));

            AudioManager.Get.PlayOneShotWorldAudio(WB.AudioClipContexts.Get.BloopOut_Default, "Bloop_Default", m_vCurrentLocation.ToV2I());
        }
        
        public override void UpdateUsingSpeedRatio(float fDeltaTime, float fSpeedRatio)
        {
            // The world object at the car's integer cell is cast to RoadObject, so the car must
            // stand on a road. Its material must be a key in both CarBounceHeights and
            // WheelBounceHeights.
            WB.RoadObject roadObj = (WB.RoadObject)WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(m_pCar.CurrentLocationInt);            
            string strRoadMaterial = roadObj.Spec.Material;

            // For example, a delta of 0.02, a multiplier of 5 and a ratio of 1 add 0.1. A ratio of
            // 0 freezes the bounce.
            m_fBounceTimer += fDeltaTime * m_pSpec.BounceCyclesPerSecondMultiplier * fSpeedRatio;
            float fAbsBounceValue = Mathf.Abs(Mathf.Sin(m_fBounceTimer));
            // |sin| lies in 0..1, so the offset ranges from 0 up to the material's full height. At
            // a timer of π/2 the offset is the whole height.
            float fBounceHeight = fAbsBounceValue * m_pSpec.CarBounceHeights[strRoadMaterial];
            // The offset is subtracted from y. The bounced point is shared by the body, shadow,
            // brake and turn-signal sprites.
            Vector2 vBouncedPosition = (m_vCurrentLocation - new Vector2(0, fBounceHeight));
            m_pSprite.SetPositionXY(vBouncedPosition);

            if (m_pWheelSprite != null)
            {
                UpdateWheelsPosition(strRoadMaterial);
                // Floored at 0.01, so a stopped car keeps a tiny nonzero clip rate. For example, a
                // base of 12 FPS at a ratio of 0.5 gives 6.
                float animFps = Math.Max(0.01f, JSONData.Get.AssetMap_WB2D.Car_Wheel_FPS * fSpeedRatio);
                m_pWheelSprite.GetAnimator().ClipFps = animFps;
            }
                
            if(m_pSpec.HasSignalingAssets)
            {
                m_pShadowSprite.SetPositionXY(vBouncedPosition);

                if (m_pCar.Braking)
                {
                    m_pBrakeSprite.SetPositionXY(vBouncedPosition);
                    m_pBrakeSprite.Show();
                }
                else
                {
                    m_pBrakeSprite.Hide();
                }

                // Blink cycle: while the interval is positive, a lit signal follows the bounce.
                // When it runs out the state flips. If the light was on, it hides and starts the
                // off period; if it was off, it shows and starts the on period.
                if (m_pCar.Turning)
                {
                    m_fTurnSignalInterval -= fDeltaTime;
                    if (m_fTurnSignalInterval > 0)
                    {
                        if (m_bTurnSignalOn)
                        {
                            Vector2 vTurnBouncedPosition = vBouncedPosition;
                            m_pTurnSignalSprite.SetPositionXY(vTurnBouncedPosition);
                        }
                    }
                    else
                    {
                        if (m_bTurnSignalOn)
                        {
                            m_pTurnSignalSprite.Hide();
                            m_fTurnSignalInterval = JSONData.Get.Tuning_WB.Cars.TurnSignalOffPeriod;
                        }
                        else
                        {
                            Vector2 vTurnBouncedPosition = vBouncedPosition;
                            m_pTurnSignalSprite.SetPositionXY(vTurnBouncedPosition);
                            m_pTurnSignalSprite.Show();
                            m_fTurnSignalInterval = JSONData.Get.Tuning_WB.Cars.TurnSignalOnPeriod;
                        }
                        m_bTurnSignalOn = !m_bTurnSignalOn;
                    }
                }
                else
                {
                    // Hiding leaves the blink state as it was; EnableTurnSignal resets it for the
                    // next turn.
                    m_pTurnSignalSprite.Hide();
                }
            }

            if (m_pSprite_Glow != null)
            {
                // The glow follows the unbounced location.
                m_pSprite_Glow.SetPositionXY(m_vCurrentLocation);
            }
            
            if(m_pGlowPresentation != null)
            {
                m_pGlowPresentation.Update(fDeltaTime);
            }

			// The special-bounce presentations advance after every sprite has been placed for this
			// frame.
			for(int i=0; i<m_lst_pSpecialBounce.Count; ++i)
			{
				m_lst_pSpecialBounce[i].Update(fDeltaTime);
			}
        }

        /// <summary>
        /// When the signal sprite is flipped, the left and right art are swapped, so a mirrored car
        /// uses the opposite-side frame.
        /// </summary>
        public override void EnableTurnSignal(bool bLeftTurn)
        {
            if (m_pSpec.HasSignalingAssets)
            {
                if(bLeftTurn)
                {
                    if(m_pTurnSignalSprite.FlipX)
                    {
                        m_pTurnSignalSprite.SafeSetSprite(m_strCurrentRootSprite + "_RightTurn");
                    }
                    else
                    {
                        m_pTurnSignalSprite.SafeSetSprite(m_strCurrentRootSprite + "_LeftTurn");
                    }
                }
                else
                {
                    if(m_pTurnSignalSprite.FlipX)
                    {
                        m_pTurnSignalSprite.SafeSetSprite(m_strCurrentRootSprite + "_LeftTurn");
                    }
                    else
                    {
                        m_pTurnSignalSprite.SafeSetSprite(m_strCurrentRootSprite + "_RightTurn");
                    }
                }
                // Each new turn starts with the light shown and on for a full on-period.
                m_fTurnSignalInterval = JSONData.Get.Tuning_WB.Cars.TurnSignalOnPeriod;
                m_bTurnSignalOn = true;
                m_pTurnSignalSprite.Show();
            }
        }

        public override void ActivateGlow()
        {
            // Any existing glow is destroyed first, so the null test below only depends on the
            // glow asset being configured.
            DeactivateGlow();

            // Code only handles sprites and Spine.
            if(m_pSprite_Glow == null && JSONData.Get.AssetMap_WB2D.Asset_CarGlow != null)
            {
                // Check to see if this is Spine(if null, it's TK2D)
                if(JSONData.Get.AssetMap_WB2D.CarGlowSpineAnim != null)
                {
                    // The Spine glow loops its named animation and sits 2 above the minimum
                    // world-object depth.
                    m_pSprite_Glow = new Spine.RALREVANSkeleton2D(JSONData.Get.AssetMap_WB2D.Asset_CarGlow.String, Sorting.Get.MinWorldObjectDepth + 2, m_pRootObject.transform);
                    ((m_pSprite_Glow as Spine.RALREVANSkeleton2D)).PlayAnimation(JSONData.Get.AssetMap_WB2D.CarGlowSpineAnim, true, true);
                }
                else
                {
                    // TK2D glow at the same depth as the Spine path.
                    m_pSprite_Glow = new TK2D.RALREVANSprite(TK2D.TK2DFactory.Get.CreateSprite((string)null, JSONData.Get.AssetMap_WB2D.Asset_CarGlow.String, Sorting.Get.MinWorldObjectDepth + 2, m_pRootObject.transform));
                }
            }

            // The presentation is only attached when a glow was made.
            JSON_Tuning_TK2D.JSON_AssetPresentation presentation = TK2D.JSONData.Get.Tuning_TK2D.AssetPresentations.TryGetValueOrReturnDefault("CarGlow");
            // The presentation is optional; a missing "CarGlow" entry leaves the glow static.
            if(presentation != null && m_pSprite_Glow != null)
            {
                m_pGlowPresentation = new TK2D.Asset_Presentation(presentation, m_pSprite_Glow.GetTransform());
            }
        }

        public override void DeactivateGlow()
        {
            RALREVANEngine.SafeDestroy(ref m_pGlowPresentation);
            RALREVANEngine.SafeDestroy(ref m_pSprite_Glow);
        }

        public override void ActivateSpecialBounce()
        {
            // Any earlier presentations are cleared first, so a second call does not stack them.
            DeactivateSpecialBounce();

            // Read with the indexer, unlike the glow lookup, so the "SpecialCarBounce" entry must
            // exist.
            TK2D.JSON_Tuning_TK2D.JSON_AssetPresentation jsonPresentation = TK2D.JSONData.Get.Tuning_TK2D.AssetPresentations["SpecialCarBounce"];
            // One presentation per layer, five in all, built from the same tuning. This reads the
            // wheel, shadow, brake and turn-signal transforms directly, so all of those sprites
            // must exist.
            m_lst_pSpecialBounce.Add(new TK2D.Asset_Presentation(jsonPresentation, m_pSprite.transform));
            m_lst_pSpecialBounce.Add(new TK2D.Asset_Presentation(jsonPresentation, m_pWheelSprite.transform));
            m_lst_pSpecialBounce.Add(new TK2D.Asset_Presentation(jsonPresentation, m_pShadowSprite.transform));
            m_lst_pSpecialBounce.Add(new TK2D.Asset_Presentation(jsonPresentation, m_pBrakeSprite.transform));
            m_lst_pSpecialBounce.Add(new TK2D.Asset_Presentation(jsonPresentation, m_pTurnSignalSprite.transform));
        }

        public override void DeactivateSpecialBounce()
        {
            RALREVANEngine.SafeDestroyAndClear(m_lst_pSpecialBounce);
        }
        #endregion

        #region Internal Implementation
        /// <summary>
        /// Body always; wheels if created; the brake, turn and shadow trio if the spec has
        /// signaling assets. This is the set that the spawn and put-away curves scale.
        /// </summary>
        Transform[] GetActiveTransforms()
        {
            List<Transform> transforms = new List<Transform>();
            transforms.Add(m_pSprite.transform);

            if (m_pWheelSprite != null)
            {
                transforms.Add(m_pWheelSprite.transform);
            }

            if (m_pSpec.HasSignalingAssets)
            {
                transforms.Add(m_pBrakeSprite.transform);
                transforms.Add(m_pTurnSignalSprite.transform);
                transforms.Add(m_pShadowSprite.transform);
            }

            return transforms.ToArray();
        }

        /// <summary>
        /// The first call creates the sprites and later calls only swap art. For example, prefix
        /// "P_" with suffix "S" gives "P_S" and "P_S_Shadow".
        /// </summary>
        private void UpdateSprite(string strSpriteSuffix, bool bFlipped)
        {
            m_strCurrentRootSprite = m_pSpec.ArtAssetPrefix + strSpriteSuffix;
            if (m_pSprite != null)
            {
                m_pSprite.SafeSetSprite(m_strCurrentRootSprite);

                if (m_pSpec.HasSignalingAssets)
                {
                    m_pShadowSprite.SafeSetSprite(m_strCurrentRootSprite + "_Shadow");
                    m_pBrakeSprite.SafeSetSprite(m_strCurrentRootSprite + "_Brake");

                    // The turn sprite is re-picked because its name carries the direction suffix.
                    // When the car is not turning, its previous art stays.
                    if (m_pCar.TurningState == RALREVAN.WB.Car.eTurningState.LeftTurn)
                    {
                        if (m_pTurnSignalSprite.FlipX)
                        {
                            m_pTurnSignalSprite.SafeSetSprite(m_strCurrentRootSprite + "_RightTurn");
                        }
                        else
                        {
                            m_pTurnSignalSprite.SafeSetSprite(m_strCurrentRootSprite + "_LeftTurn");
                        }
                    }
                    else if (m_pCar.TurningState == RALREVAN.WB.Car.eTurningState.RightTurn)
                    {
                        if (m_pTurnSignalSprite.FlipX)
                        {
                            m_pTurnSignalSprite.SafeSetSprite(m_strCurrentRootSprite + "_LeftTurn");
                        }
                        else
                        {
                            m_pTurnSignalSprite.SafeSetSprite(m_strCurrentRootSprite + "_RightTurn");
                        }
                    }
                }
            }
            else
            {
                // Created at the minimum world depth. Wheels sit at +1, shadow at +2, brake at −1
                // and turn signal at −2 until RefreshSortingDepth sets local depths.
                m_pSprite = TK2DFactory.Get.CreateSprite((string)null, m_strCurrentRootSprite, Sorting.Get.MinWorldObjectDepth, m_pRootObject.transform);
                m_pSprite.SetPositionXY(m_vCurrentLocation);
                
                if (m_pSpec.HasSignalingAssets)
                {
                    m_pShadowSprite = TK2DFactory.Get.CreateSprite((string)null, m_strCurrentRootSprite + "_Shadow", Sorting.Get.MinWorldObjectDepth + 2, m_pRootObject.transform);
                    m_pBrakeSprite = TK2DFactory.Get.CreateSprite((string)null, m_strCurrentRootSprite + "_Brake", Sorting.Get.MinWorldObjectDepth - 1, m_pRootObject.transform);
                    // Brake and turn-signal sprites start hidden until braking or signaling shows
                    // them.
                    m_pBrakeSprite.Hide();
                    m_pTurnSignalSprite = TK2DFactory.Get.CreateSprite((string)null, m_strCurrentRootSprite + "_LeftTurn", Sorting.Get.MinWorldObjectDepth - 2, m_pRootObject.transform);
                    m_pTurnSignalSprite.Hide();
                }
            }

            // Attempt to update wheel animations if we have them.
            Dictionary<string, string[]> dictWheelsForType;
            // Wheel frames are looked up by art prefix, then by direction suffix. If either lookup
            // misses, existing wheels are hidden but not destroyed.
            if (JSONData.Get.AssetMap_WB2D.Car_WheelAnimations.TryGetValue(m_pSpec.ArtAssetPrefix, out dictWheelsForType))
            {
                string[] frames;
                if (dictWheelsForType.TryGetValue(strSpriteSuffix, out frames))
                {
                    if (m_pWheelSprite != null)
                    {
                        m_pWheelSprite.SafeSetSprite(frames[0]);
                    }
                    else
                    {
                        // Created once with an animator; later direction changes reuse it.
                        m_pWheelSprite = TK2DFactory.Get.CreateSprite((string)null, frames[0], Sorting.Get.MinWorldObjectDepth + 1, m_pRootObject.transform);
                        TK2DFactory.Get.CreateAnimatorForSprite(m_pWheelSprite);
                    }

                    // Wheels will not be placed with respect to bounce if current wheel sprite is null
                    UpdateWheelsPosition();
                    
                    m_pWheelSprite.FlipX = bFlipped;

                    // A fresh looping clip at the base FPS. The next per-frame update rescales the
                    // FPS by speed ratio.
                    m_pAnimClip = TK2DFactory.Get.CreateAnimationClip(null, frames, tk2dSpriteAnimationClip.WrapMode.Loop);
                    m_pWheelSprite.GetAnimator().Play(m_pAnimClip);
                    m_pWheelSprite.GetAnimator().ClipFps = JSONData.Get.AssetMap_WB2D.Car_Wheel_FPS;
                }
                else if (m_pWheelSprite != null)
                {
                    m_pWheelSprite.Hide();
                }
            }
            else if (m_pWheelSprite != null)
            {
                m_pWheelSprite.Hide();
            }

            // Flips are applied only when they differ from the body's current flip, and they are
            // copied to every layer that exists.
            if (m_pSprite != null && m_pSprite.FlipX != bFlipped)
            {
                m_pSprite.FlipX = bFlipped;
                if(m_pWheelSprite != null)
                {
                    m_pWheelSprite.FlipX = bFlipped;
                }

                if (m_pSpec.HasSignalingAssets)
                {
                    if (m_pShadowSprite != null)
                    {
                        m_pShadowSprite.FlipX = bFlipped;
                    }

                    if (m_pBrakeSprite != null)
                    {
                        m_pBrakeSprite.FlipX = bFlipped;
                    }
                    if (m_pTurnSignalSprite != null)
                    {
                        m_pTurnSignalSprite.FlipX = bFlipped;
                    }
                }
            }
        }
        
        /// <summary>
        /// Uses the same phase as the body but WheelBounceHeights, so wheels and body can bounce by
        /// different amounts. The per-frame caller passes the material it already looked up.
        /// </summary>
        private void UpdateWheelsPosition(string strMaterial = null)
        {
            if (strMaterial == null) // Have to do this here because we can't run function without string without while car constructor is running
            {
                WB.RoadObject roadObj = (WB.RoadObject)WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(m_pCar.CurrentLocationInt);
                strMaterial = roadObj.Spec.Material;
            }
            // At a shared timer the wheel offset is |sin| times the wheel height, e.g. 0.5 × 4 = 2
            // units.
            float fAbsBounceValue = Mathf.Abs(Mathf.Sin(m_fBounceTimer));
            float fBounceHeight = fAbsBounceValue * m_pSpec.WheelBounceHeights[strMaterial];
            Vector2 vTurnBouncedPosition = (m_vCurrentLocation - new Vector2(0, fBounceHeight));
            m_pWheelSprite.SetPositionXY(vTurnBouncedPosition);
        }

        /// <summary>
        /// Depth is sampled at half the car's length along its facing direction, with x mirrored.
        /// For example, length 2 facing (1,0) gives an offset of (−1,0), so grid (5,5) is sampled
        /// at (4,5). If no world object covers that cell, every depth is left unchanged.
        /// </summary>
        private void RefreshSortingDepth(Vector2 vGridLocation, Vector2 vPosition)
        {
            if (m_pSprite != null)
            {
                Vector2 vEndPos = ((m_pSpec.Length / 2f) * m_vCurrentDirection);
                vEndPos.x = vEndPos.x * -1;

                Vector2 vGridOffset = vGridLocation + vEndPos;
                WB.WorldObject pWorldObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(vGridOffset.ToV2I());
                float fInterpolatedDepth = float.NaN;
                if (pWorldObject != null)
                {
                    Vector2 vLocalPosition = pWorldObject.WorldToLocal(vGridOffset);
                    Vector2i vLength = pWorldObject.GetArtSpec().Size;
                    float fMaxDepth = vLength.x + vLength.y;
                    // The root takes the covering object's macro depth, and the layers below are
                    // ordered locally within it.
                    m_pRootObject.transform.SetGlobalDepth(pWorldObject.MacroSortingDepth);
                    // Local depth is derived from where the sample lies in the object's footprint:
                    // local x+y measured against the maximum size.x+size.y, interpolated with the
                    // tuning separation and the road depth.
                    fInterpolatedDepth = RALREVAN.Util.Math.GetInterpolatedValue(JSONData.Get.Tuning_WB.DepthSeparationForDebugPedFlow, WB.RoadView.GetRoadDepth(), 0, fMaxDepth, vLocalPosition.x + vLocalPosition.y, true);
                    m_pSprite.SetLocalDepth(fInterpolatedDepth);
                    Vector2 vScreenPos = WorldView.Get.GetWorldPositionFromGridLocation(vGridOffset);
                    if(m_pPositionVis != null)
                    {
                        m_pPositionVis.SetPositionXY(vScreenPos);
                    }
                }
                // NaN marks that no object was found, which skips the per-layer offsets. Here the
                // turn signal sits at −1, not the −2 used at creation.
                if (!float.IsNaN(fInterpolatedDepth))
                {
                    if(m_pWheelSprite != null)
                    {
                        m_pWheelSprite.SetLocalDepth(fInterpolatedDepth + 1);
                    }

                    if(m_pSpec.HasSignalingAssets)
                    {
                        if (m_pShadowSprite != null)
                        {
                            m_pShadowSprite.SetLocalDepth(fInterpolatedDepth + 2);
                        }
                        if (m_pBrakeSprite != null)
                        {
                            m_pBrakeSprite.SetLocalDepth(fInterpolatedDepth - 1);
                        }
                        if (m_pTurnSignalSprite != null)
                        {
                            m_pTurnSignalSprite.SetLocalDepth(fInterpolatedDepth - 1);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
