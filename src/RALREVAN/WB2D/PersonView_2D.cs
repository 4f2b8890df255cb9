using ICSharpCode.SharpZipLib.Zip;
using RALREVAN;
using RALREVAN.Spine;
using RALREVAN.TK2D;
using RALREVAN.Util;
using RALREVAN.WB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace RALREVAN.WB2D
{
    public class PersonView_2D : PersonView
    {
        GameObject      m_pTK2DRoot = null;
        RALREVANVisual2D     m_pVisual = null;
        List<RALREVANVisual2D> m_lst_pVisualsToHide_OneFrameDelay = new List<RALREVANVisual2D>();
        List<RALREVANVisual2D> m_lst_pVisualsToHide = null;
        Dictionary<string, RALREVANVisual2D> m_dct_strFacingDirection_to_pVisual = new Dictionary<string, RALREVANVisual2D>();
        RALREVANText         m_pText = null;
        tk2dSlicedSprite m_pSprite_TextBackground = null;
        tk2dSlicedSprite m_pSprite_Marker = null;

        string          m_strArtAsset = null;
        string          m_strAssetType = null;
        string          m_strFacingDirection = null;
        PersonSpec      m_pSpec = null;
        Vector2         m_vCurrentLocation = Vector2.zero;
        string          m_strCurrentScalingContext = null;
        Vector2         m_vDefaultScale = new Vector2(1.0f,1.0f);

        RALREVANText         m_pPlaceholderText = null;
        tk2dSlicedSprite m_pPlaceholderBackground = null;

        static GameObject s_pGameObject_PersonRoot = null;
        IEnumerator m_pCoroutine_SpawnBounceOut = null;
        IEnumerator m_pCoroutine_Animation = null;


        //  ---------------------------------------------------------------------
        //  Interface
        //  ---------------------------------------------------------------------

        public PersonView_2D(Person pPerson) : this(pPerson.Spec) { }
        public PersonView_2D(PersonSpec pSpec)
        {
            // Every person view shares one "Persons" parent under the world root. It is created
            // the first time any view is built.
            if (s_pGameObject_PersonRoot == null)
            {
                s_pGameObject_PersonRoot = MTLTK2D.Get.CreateEmptyGameObject("Persons", WorldView.Get.RootObject);
            }

            m_pSpec = pSpec;

            // m_pTK2DRoot
            {
                m_pTK2DRoot = MTLTK2D.Get.CreateEmptyGameObject("Root", s_pGameObject_PersonRoot);
            }

            // TK2D assets use a single sprite, and facing is handled by swapping the sprite name.
            m_strFacingDirection = "0";
            m_strAssetType = m_pSpec.AssetType;
            if (m_strAssetType == "TK2D")
            {
                m_pVisual = new RALREVANSprite(TK2DFactory.Get.CreateSprite(null,
                    m_pSpec.ArtAsset + "_" + m_strFacingDirection, 0.0f, m_pTK2DRoot.transform));
            }
            else
            {
                // Skeleton assets build one hidden skeleton per angle in the spec, keyed by the
                // suffix for that angle. SetFacingDirection then looks up the visual by the suffix
                // it computes, so both must produce the same strings. Duplicate suffixes make
                // Dictionary.Add throw.
                List<float> angles = new List<float>(pSpec.Angles);
                foreach (float angle in angles)
                {
                    string strSuffix = GameUtility.GetSuffixFromAngle(angle, angles);
                    RALREVANSkeleton2D spine = new RALREVANSkeleton2D(
                        m_pSpec.ArtAsset + strSuffix + "_" + PersonSpecManager.Get.SpineSet, 0.0f, m_pTK2DRoot.transform, "People", 8);
                    spine.StopAnimation(false);
                    spine.SetShow(false, false);
                    spine.SetPositionXY(Vector2.zero);
                    spine.SetSkin(pSpec.Skin);
                    m_dct_strFacingDirection_to_pVisual.Add(strSuffix, spine);
                }
                // This call sets m_pVisual for skeleton assets. m_strFacingDirection is "0" at
                // this point; if the suffix for the zero vector is also "0", the branch that
                // assigns m_pVisual is skipped and m_pVisual stays null.
                SetFacingDirection(new Vector2(0.0f, 0.0f));
            }
            m_pVisual.SetPositionXY(Vector2.zero);
            m_strArtAsset = m_pSpec.ArtAsset;

            // The placeholder label only appears when the spec sets PlaceholderText. Its
            // background is sized to the text plus an extra margin from tuning data.
            if (!string.IsNullOrEmpty(m_pSpec.PlaceholderText))
            {
                m_pPlaceholderText = new RALREVANText(JSONData.Get.ScreenPositions_WB2D.PersonView_2D.TextConfig_PlaceholderText,
                    -2.0f, m_pTK2DRoot.transform, MTLTK2D.Get.CurrentRenderLayer, m_pSpec.PlaceholderText, false, null);
                {
                    m_pPlaceholderBackground = TK2DFactory.Get.CreateSlicedSprite(null,
                        RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_UpperLeft,
                        RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons, -1.0f, m_pTK2DRoot.transform);
                    m_pPlaceholderBackground.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
                    m_pPlaceholderBackground.SetPositionXY(JSONData.Get.ScreenPositions_WB2D.PersonView_2D.Offset_PlaceholderBackground.V2);
                    m_pPlaceholderBackground.SetDimensions(new Vector2(
                        m_pPlaceholderText.GetWidth(), m_pPlaceholderText.GetHeight()) +
                        JSONData.Get.ScreenPositions_WB2D.PersonView_2D.ExtraSize_PlaceholderBackground.V2);
                }
            }
        }

        public RALREVANVisual2D Visual
        {
            get { return m_pVisual; }
        }

        public override void SetGridLocation(Vector2 vGridLocation)
        {
            m_vCurrentLocation = vGridLocation;
            m_pTK2DRoot.transform.SetPositionXY(WorldView.Get.GetWorldPositionFromGridLocation(m_vCurrentLocation));
        }

        public override void SetFacingDirection(Vector2 vFacingDirection)
        {
            bool bFlipped;
            // One suffix covers a pair of mirrored angles, and bFlipped picks the mirrored side.
            // Flip is applied even when the suffix does not change, so turning between two
            // mirrored directions only flips the visual.
            string strSuffix = GameUtility.GetSuffixFromDirection(vFacingDirection,
                m_pSpec.Angles, m_pSpec.FlippedAngles, out bFlipped);
            if (m_strFacingDirection != strSuffix)
            {
                m_strFacingDirection = strSuffix;
                if (m_strAssetType == "TK2D")
                {
                    (m_pVisual as RALREVANSprite).SafeSetSprite(m_strArtAsset + m_strFacingDirection);
                }
                else
                {
                    float fDepth = 0.0f;
                    if (m_pVisual != null)
                    {
                        fDepth = m_pVisual.GetLocalDepth();
                        // The outgoing skeleton stays visible and is hidden later by Update, not
                        // here. Its depth is carried over so the new skeleton sorts in the same
                        // place.
                        m_lst_pVisualsToHide_OneFrameDelay.Add(m_pVisual);
                    }
                    RALREVANVisual2D pPreviousVisual = m_pVisual;

                    m_pVisual = m_dct_strFacingDirection_to_pVisual[m_strFacingDirection];

                    // If the chosen direction was queued to be hidden, from an earlier turn away
                    // from it, it must leave both lists. Otherwise the next Update or two would
                    // hide the visual that is now showing.
                    if (m_lst_pVisualsToHide != null && m_lst_pVisualsToHide.Contains(m_pVisual))
                    {
                        m_lst_pVisualsToHide.Remove(m_pVisual);
                    }
                    if (m_lst_pVisualsToHide_OneFrameDelay != null && m_lst_pVisualsToHide_OneFrameDelay.Contains(m_pVisual))
                    {
                        m_lst_pVisualsToHide_OneFrameDelay.Remove(m_pVisual);
                    }

                    m_pVisual.SetLocalDepth(fDepth);
                    m_pVisual.SetPositionXY(Vector2.zero);
                    m_pVisual.SetShow(true, false);
                    (m_pVisual as RALREVANSkeleton2D).UpdateFromPrevious(pPreviousVisual as RALREVANSkeleton2D);
                }
            }
            if (m_pVisual.Flipped != bFlipped)
            {
                m_pVisual.SetFlip(bFlipped);
            }
        }

        /// <summary>
        /// Macro depth places the whole person among other world objects. Micro depth orders the
        /// visual inside its root. The debug text is then put back at its fixed global depths so it
        /// stays above both.
        /// </summary>
        public override void SetSortingDepth(float fDepth_Macro, float fDepth_Micro)
        {
            m_pTK2DRoot.transform.SetGlobalDepth(fDepth_Macro);
            m_pVisual.SetLocalDepth(fDepth_Micro);
            RefreshDebugTextDepth();
        }

        /// <summary>
        /// -1 means the root is gone, for example after Destroy.
        /// </summary>
        public override float GetSortingDepth_Macro()
        {
            if (m_pTK2DRoot != null && m_pTK2DRoot.transform != null)
            {
                return m_pTK2DRoot.transform.GetGlobalDepth();
            }
            return -1.0f;
        }

        public override float GetSortingDepth_Micro()
        {
            if (m_pVisual != null)
            {
                return m_pVisual.GetLocalDepth();
            }
            return -1.0f;
        }

        /// <summary>
        /// Null removes the debug text and its background; any other string creates them if needed.
        /// The background is resized to the text every time.
        /// </summary>
        public override void SetText(string strText)
        {
            if (strText == null)
            {
                MTLTK2D.SafeDestroy(ref m_pSprite_TextBackground);
                RALREVANEngine.SafeDestroy(ref m_pText);
            }
            else
            {
                if (m_pText == null)
                {
                    CreateText();
                }
                m_pText.SetText(strText);
                m_pSprite_TextBackground.SetDimensions(m_pText.GetWidth(), m_pText.GetHeight());
            }
        }

        public override void SetName(string strName)
        {
            m_pTK2DRoot.name = strName;
        }

        public override void EnableMarker()
        {
            if (m_pSprite_Marker == null)
            {
                m_pSprite_Marker = TK2DFactory.Get.CreateSlicedSprite(null,
                    RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.BlackSquare_WhiteBorder_MiddleCenter,
                    RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons, 0.0f, m_pTK2DRoot.transform);
                m_pSprite_Marker.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
                m_pSprite_Marker.SetDimensions(JSONData.Get.ScreenPositions_WB2D.PersonView_2D.Marker.Size.V2);
                m_pSprite_Marker.SetPositionXY(JSONData.Get.ScreenPositions_WB2D.PersonView_2D.Marker.Offset_FromPerson.V2);
            }
        }

        public override void DisableMarker()
        {
            if (m_pSprite_Marker != null)
            {
                MTLTK2D.SafeDestroy(ref m_pSprite_Marker);
            }
        }

        /// <summary>
        /// Visuals still waiting to be hidden are shown too, because Update will hide them on its
        /// own schedule.
        /// </summary>
        public override IEnumerator Show() // Create/Show
        {
            if (m_pTK2DRoot != null)
            {
                m_pTK2DRoot.Show();
            }
            if (m_pSprite_Marker != null)
            {
                m_pSprite_Marker.Show();
            }
            if (m_lst_pVisualsToHide != null)
            {
                for (int i = 0; i < m_lst_pVisualsToHide.Count; ++i)
                {
                    m_lst_pVisualsToHide[i].SetShow(true, false);
                }
            }
            if (m_pVisual != null)
            {
                m_pVisual.SetShow(true, false);
            }
            yield break;
        }

        public override IEnumerator Hide()
        {
            if (m_pTK2DRoot != null)
            {
                m_pTK2DRoot.Hide();
            }
            if (m_pSprite_Marker != null)
            {
                m_pSprite_Marker.Hide();
            }
            if (m_lst_pVisualsToHide != null)
            {
                for (int i = 0; i < m_lst_pVisualsToHide.Count; ++i)
                {
                    m_lst_pVisualsToHide[i].SetShow(false, false);
                }
            }
            if (m_pVisual != null)
            {
                m_pVisual.SetShow(false, false);
            }
            yield break;
        }

        public override void SetAlpha(float fAlpha)
        {
            m_pVisual.SetAlpha(fAlpha);
            if (m_pPlaceholderText != null)
            {
                m_pPlaceholderText.SetAlpha(fAlpha);
            }
            if (m_pPlaceholderBackground != null)
            {
                m_pPlaceholderBackground.SetAlpha(fAlpha);
            }
        }

        public override void SetRenderLayer(int iLayer)
        {
            m_pVisual.SetRenderLayer(iLayer);
            if (m_pPlaceholderBackground != null)
            {
                m_pPlaceholderBackground.gameObject.layer = iLayer;
            }
            if (m_pPlaceholderText != null)
            {
                m_pPlaceholderText.gameObject.layer = iLayer;
            }
            if (m_pSprite_Marker != null)
            {
                m_pSprite_Marker.gameObject.layer = iLayer;
            }
            if (m_pSprite_TextBackground != null)
            {
                m_pSprite_TextBackground.gameObject.layer = iLayer;
            }
            if (m_pText != null)
            {
                m_pText.gameObject.layer = iLayer;
            }
        }

        public override void PlayAnimationChain(List<string> lst_strAnimations, bool bStartNow, bool bLoop, Action completionHandler = null)
        {
            RALREVANSkeleton2D pSkele = m_pVisual as RALREVANSkeleton2D;
            if (pSkele != null)
            {
                pSkele.PlayAnimationChain(lst_strAnimations, bStartNow, bLoop, completionHandler);
            }
        }

        public override void SetSkin(string strSkin)
        {
            RALREVANSkeleton2D pSkele = m_pVisual as RALREVANSkeleton2D;
            pSkele.SetSkin(strSkin);
        }

        public GameObject GetParentObject()
        {
            return m_pTK2DRoot;
        }



        /// <summary>
        /// Any scale transition in progress is snapped to its end first, so the bounce starts from
        /// the final context scale and restores that scale when done. A bounce already running is
        /// stopped and replaced.
        /// </summary>
        public override void Handle_PersonBounceIn()
        {
            FinishScalingTransition();
            RALREVANEngine.Get.SafeStopCoroutine(ref m_pCoroutine_SpawnBounceOut);
            m_pCoroutine_SpawnBounceOut = RunAnimationCoroutine(
                JSONData.Get.Tuning_WB.AI.Time_Scale_PersonBounceIn, "PersonView_BounceIn");
            RALREVANEngine.Get.StartCoroutine(PersonManager.Get.TrackCoroutine(m_pCoroutine_SpawnBounceOut, string.Empty));
            AudioManager.Get.PlayOneShotWorldAudio(AudioClipContexts.Get.BloopIn_Default, "Bloop_Default",
                new Vector2i[] { m_vCurrentLocation.ToV2I() });
        }
        /// <summary>
        /// Same as Handle_PersonBounceIn, but the caller waits for the bounce, and the sound plays
        /// only after it ends.
        /// </summary>
        public IEnumerator Handle_PersonBounceIn_WaitForFinish()
        {
            FinishScalingTransition();
            RALREVANEngine.Get.SafeStopCoroutine(ref m_pCoroutine_SpawnBounceOut);
            m_pCoroutine_SpawnBounceOut = RunAnimationCoroutine(
                JSONData.Get.Tuning_WB.AI.Time_Scale_PersonBounceIn, "PersonView_BounceIn");
            yield return RALREVANEngine.Get.StartCoroutine(PersonManager.Get.TrackCoroutine(m_pCoroutine_SpawnBounceOut, string.Empty));
            AudioManager.Get.PlayOneShotWorldAudio(AudioClipContexts.Get.BloopIn_Default, "Bloop_Default",
                new Vector2i[] { m_vCurrentLocation.ToV2I() });
        }


        public override void Handle_PersonBounceOut()
        {
            FinishScalingTransition();
            RALREVANEngine.Get.SafeStopCoroutine(ref m_pCoroutine_SpawnBounceOut);
            m_pCoroutine_SpawnBounceOut = RunAnimationCoroutine(
                JSONData.Get.Tuning_WB.AI.Time_Scale_PersonBounceOut, "PersonView_BounceOut");
            RALREVANEngine.Get.StartCoroutine(PersonManager.Get.TrackCoroutine(m_pCoroutine_SpawnBounceOut, string.Empty));
            AudioManager.Get.PlayOneShotWorldAudio(AudioClipContexts.Get.BloopOut_Default, "Bloop_Default",
                new Vector2i[] { m_vCurrentLocation.ToV2I() });
        }
        /// <summary>
        /// Unlike Handle_PersonBounceOut, this version plays no sound.
        /// </summary>
        public IEnumerator Handle_PersonBounceOut_WaitForFinish()
        {
            FinishScalingTransition();
            RALREVANEngine.Get.SafeStopCoroutine(ref m_pCoroutine_SpawnBounceOut);
            m_pCoroutine_SpawnBounceOut = RunAnimationCoroutine(
                JSONData.Get.Tuning_WB.AI.Time_Scale_PersonBounceOut, "PersonView_BounceOut");
            yield return RALREVANEngine.Get.StartCoroutine(PersonManager.Get.TrackCoroutine(m_pCoroutine_SpawnBounceOut, string.Empty));
        }



        /// <summary>
        /// A repeat of the current context does nothing. A new context first snaps the previous
        /// transition to its end, then animates from the visual's present scale.
        /// </summary>
        public override void Handle_PersonTransitionScale(string strPersonScaleContext)
        {
            if (m_strCurrentScalingContext != strPersonScaleContext)
            {
                FinishScalingTransition();
                m_strCurrentScalingContext = strPersonScaleContext;
                RALREVANEngine.Get.SafeStopCoroutine(ref m_pCoroutine_SpawnBounceOut);
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_TransitionScaleImpl(m_strCurrentScalingContext), CoroutineTrackingContext.TransitionScale.ToString()));
            }
        }

        /// <summary>
        /// Becomes the fallback for any context without an entry, and is applied right away to
        /// every facing visual.
        /// </summary>
        public void SetScaleXY(Vector2 vScale)
        {
            m_vDefaultScale = vScale;
            OverrideScaleXY(vScale);
        }

        /// <summary>
        /// Applies the scale without changing m_vDefaultScale.
        /// </summary>
        private void OverrideScaleXY(Vector2 vScale)
        {
            m_pVisual.SetScaleXY(vScale);
            foreach(KeyValuePair<string, RALREVANVisual2D> kvp in m_dct_strFacingDirection_to_pVisual)
            {
                kvp.Value.SetScaleXY(vScale);
            }
        }

        /// <summary>
        /// Coroutines are stopped first so nothing scales or animates the visuals while they are
        /// destroyed. Only m_pVisual is destroyed directly; the other facing skeletons live under
        /// m_pTK2DRoot and go with it.
        /// </summary>
        public override void Destroy()
        {
            StopAllTrackedCoroutines();
            RALREVANEngine.Get.SafeStopCoroutine(ref m_pCoroutine_Animation);
            RALREVANEngine.Get.SafeStopCoroutine(ref m_pCoroutine_SpawnBounceOut);
            RALREVANEngine.SafeDestroy(ref m_pPlaceholderText);
            MTLTK2D.SafeDestroy(ref m_pPlaceholderBackground);
            RALREVANEngine.SafeDestroy(ref m_pText);
            if (m_pVisual != null)
            {
                m_pVisual.Destroy();
                m_pVisual = null;
            }
            MTLTK2D.SafeDestroy(ref m_pTK2DRoot);
            DisableMarker();
            base.Destroy();
        }


        /// <summary>
        /// Scales the current visual along a named curve. Two extra frames pass after the curve
        /// ends, then the scale taken at the start is put back, so a cut-short or overshooting
        /// curve still ends at the old scale.
        /// </summary>
        IEnumerator RunAnimationCoroutine(float fTime, string strCurve)
        {
            Transform pTransform = m_pVisual.GetTransform();
            Vector2 vOriginalScale = pTransform.GetScaleXY();
            Transform[] ary_pPersonTransforms = new Transform[] { pTransform };
            // Kept in a field so Destroy can stop the inner scaling coroutine as well as this
            // wrapper.
            m_pCoroutine_Animation = Utility.RunScalingAnimationCurve(fTime, InspectorTuning.Get.GetCurve(strCurve), ary_pPersonTransforms, true);
            yield return RALREVANEngine.Get.StartCoroutine(m_pCoroutine_Animation);
            yield return CoroutineCaches.NextFrame;
            yield return CoroutineCaches.NextFrame;
            pTransform.SetScaleXY(vOriginalScale);
        }

        void OnDown(tk2dUIItem pItem)
        {
            TouchableView.DisableClicksForFingerIDForCurrentFrameForAllViews(pItem.Touch.fingerId);
        }


        void CreateText()
        {
            m_pText = new RALREVANText(RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.TextConfig_DebugText,
                0.0f, m_pTK2DRoot.transform, MTLTK2D.Get.CurrentRenderLayer,
                string.Empty, false, null);
            m_pText.SetPositionXY(JSONData.Get.ScreenPositions_WB2D.PersonView_2D.DebugText.Offset_Text_FromPerson.V2);

            m_pSprite_TextBackground = TK2DFactory.Get.CreateSlicedSprite(null,
                RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_UpperLeft,
                RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons,
                0.0f, m_pTK2DRoot.transform);
            m_pSprite_TextBackground.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
            m_pSprite_TextBackground.SetPositionXY(
                    JSONData.Get.ScreenPositions_WB2D.PersonView_2D.DebugText.Offset_Background_FromPerson.V2);
            // Adjust the size according to the text dims whenever setting.
            RefreshDebugTextDepth();
        }


        /// <summary>
        /// Debug text uses fixed global depths, so this must run again after any change to the root
        /// depth.
        /// </summary>
        void RefreshDebugTextDepth()
        {
            if (m_pText != null)
            {
                m_pText.SetGlobalDepth(SpriteDepths.Get.InGame_DebugPersonText);
            }
            if (m_pSprite_TextBackground != null)
            {
                m_pSprite_TextBackground.SetGlobalDepth(SpriteDepths.Get.InGame_DebugPersonTextBackground);
            }
        }

        public override bool Update(float fDeltaTime)
        {
            // Visuals queued by a facing change are hidden one Update after they were queued, so
            // the old and new skeletons overlap for a frame; the swap never shows an empty gap.
            // Stopping the skeleton's animation before hiding keeps it from running unseen.
            if (m_lst_pVisualsToHide != null)
            {
                foreach (RALREVANVisual2D pVisual in m_lst_pVisualsToHide)
                {
                    if (pVisual is RALREVANSkeleton2D)
                    {
                        (pVisual as RALREVANSkeleton2D).StopAnimation(false);
                    }
                    pVisual.SetShow(false, false);
                }
                m_lst_pVisualsToHide = null;
            }

            // Queued visuals wait one more Update here before the block above hides them. The
            // delay list is replaced with a fresh one rather than cleared, because
            // m_lst_pVisualsToHide now points to the same list object.
            if (m_lst_pVisualsToHide_OneFrameDelay.Count > 0)
            {
                m_lst_pVisualsToHide = m_lst_pVisualsToHide_OneFrameDelay;
                m_lst_pVisualsToHide_OneFrameDelay = new List<RALREVANVisual2D>();
            }

            return true;
        }

        /// <summary>
        /// Starts from the visual's actual scale, not m_vDefaultScale, because a bounce or an
        /// earlier transition may have left it elsewhere. Every facing visual is scaled together,
        /// so a turn during the transition keeps the same size.
        /// </summary>
        IEnumerator Handle_TransitionScaleImpl(string strPersonScaleContext)
        {
            Vector2 vOriginalScale = m_pVisual.GetScaleXY(); // Grab the scale of the visual otherwise we might have a mismatch scale for skeletons
            Vector2 vNewScale = GetScaleFromContext(strPersonScaleContext);
            AnimationCurve pCurve = InspectorTuning.Get.GetCurve(JSONData.Get.Tuning_WB2D.People.PersonScaling.Curve_TransitionScale);
            Progressor_0to1 pProg = new Progressor_0to1(JSONData.Get.Tuning_WB2D.People.PersonScaling.Time_TransitionScale.Float);
            do
            {
                pProg.Update(RALREVANEngine.Get.DeltaTime);
                float fProgress = pCurve.Evaluate(pProg.Progress);
                Vector2 vCurrentScale = RALREVAN.Util.Math.GetInterpolatedVectorPosition(vOriginalScale, vNewScale, fProgress, false);
                
                if (m_pVisual != null) // this could have been destroyed while in the middle of it.
                OverrideScaleXY(vCurrentScale);

                yield return CoroutineCaches.NextFrame;
            } while (!pProg.Finished);
        }
        /// <summary>
        /// With no context set, or a context missing from the tuning table, this falls back to
        /// m_vDefaultScale.
        /// </summary>
        void FinishScalingTransition()
        {
            Vector2 vNewScale = GetScaleFromContext(m_strCurrentScalingContext);
            OverrideScaleXY(vNewScale);
            StopAllTrackedCoroutinesForContext(CoroutineTrackingContext.TransitionScale.ToString());
        }
        /// <summary>
        /// A context maps to one uniform factor; for example, 0.5 becomes (0.5, 0.5).
        /// </summary>
        Vector2 GetScaleFromContext(string strScalingContext)
        {
            if (!string.IsNullOrEmpty(strScalingContext))
            {
                ScreenFloat pScale;
                if (JSONData.Get.Tuning_WB2D.People.PersonScaling.Contexts.TryGetValue(strScalingContext, out pScale))
                {
                    float fScale = pScale.Float;
                    return new Vector2(fScale, fScale);
                }
            }
            return m_vDefaultScale;
        }

        enum CoroutineTrackingContext
        {
            TransitionScale,
        }
    }
}
