/*
 * Draws a gauge whose needle sprite moves and turns across a configured sequence of needle points
 * as a 0-to-1 progress value changes. The constructor creates a container object, places it at
 * Pos_Background and builds a background, an optional max icon, the needle and a clipping mask
 * under it. After that, SetProgress stores the value and PositionNeedle either snaps the needle to
 * a point or blends between two neighbouring points. ConfigData reads every placement, asset name
 * and needle point from a JSON node. Show, Hide and the transform property all act on the
 * container, so its children follow it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RALREVAN.TK2D
{
    public class NeedleGuage : IDestroyable
    {
        #region Fields
        private ConfigData m_pConfig;
        /// <summary>
        /// Stored as given, with no clamping. 0 and 1 are matched exactly in PositionNeedle.
        /// </summary>
        private float m_f0to1_Progress;    // Progress, 0 to 1

        /// <summary>
        /// Container for all sprites and the mask. It is the only object positioned directly from
        /// Pos_Background.
        /// </summary>
        private UnityEngine.GameObject m_pGameObject_Parent;

        private tk2dSprite m_pSprite_Background;
        private tk2dSprite m_pSprite_MaxIcon;

        private tk2dUIMask m_pMask_Needle;
        private tk2dSprite m_pSprite_Needle;
        #endregion Fields

        #region Construction
        public NeedleGuage(UnityEngine.GameObject pGameObject_Parent
            , ConfigData pConfig
            , float f0to1_Progress
            , int iDepth_Min)
        {
            m_pConfig = pConfig;

            m_pGameObject_Parent = MTLTK2D.Get.CreateEmptyGameObject(
                "Needle Guage",
                pGameObject_Parent);

            m_pGameObject_Parent.transform.SetPositionXY(m_pConfig.Pos_Background.V2);
            m_pGameObject_Parent.transform.SetLocalDepth(iDepth_Min);

            CreateDisplay();
            // SetProgress must come after CreateDisplay, because PositionNeedle moves
            // m_pSprite_Needle.
            SetProgress(f0to1_Progress);
        }
        #endregion Construction

        #region Access
        public UnityEngine.Transform transform
        {
            get { return m_pGameObject_Parent.transform; }
        }
        #endregion Access

        #region Interface: IDestroyable
        /// <summary>
        /// Releases the children first and the container last.
        /// </summary>
        public void Destroy()
        {
            MTLTK2D.SafeDestroy<tk2dSprite>(ref m_pSprite_Needle);

            MTLTK2D.SafeDestroy<tk2dUIMask>(ref m_pMask_Needle);

            MTLTK2D.SafeDestroy<tk2dSprite>(ref m_pSprite_MaxIcon);
            MTLTK2D.SafeDestroy<tk2dSprite>(ref m_pSprite_Background);

            MTLTK2D.SafeDestroy(ref m_pGameObject_Parent);
        }
        #endregion Interface: IDestroyable

        #region Core
        public void Show()
        {
            m_pGameObject_Parent.Show();
        }

        public void Hide()
        {
            m_pGameObject_Parent.Hide();
        }

        public void SetProgress(float f0to1_Progress)
        {
            m_f0to1_Progress = f0to1_Progress;
            PositionNeedle();
        }

        public UnityEngine.Vector2 GetPositionXY()
        {
            // Returns (0, 0) when no container object is held.
            if (m_pGameObject_Parent != null)
            {
                return m_pGameObject_Parent.transform.GetLocalPositionXY();
            }
            else
            {
                return new UnityEngine.Vector2(0f, 0f);
            }
        }

        /// <summary>
        /// Each sprite is checked for null because the max icon exists only when Asset_MaxIcon is
        /// set. The mask has no alpha to set.
        /// </summary>
        public void SetAlpha(float fAlpha)
        {
            if (m_pSprite_Background != null)
            {
                m_pSprite_Background.SetAlpha(fAlpha);
            }
            if (m_pSprite_MaxIcon != null)
            {
                m_pSprite_MaxIcon.SetAlpha(fAlpha);
            }
            if (m_pSprite_Needle != null)
            {
                m_pSprite_Needle.SetAlpha(fAlpha);
            }
        }
        #endregion Core

        #region Internals
        private void CreateDisplay()
        {
            // Background
            {
                m_pSprite_Background = TK2DFactory.Get.CreateSprite(
                    null,
                    m_pConfig.Asset_Background,
                    (float)LocalSpriteDepth.Background,
                    m_pGameObject_Parent.transform);

                // Pos_Background is applied to the container, not to this sprite.
                m_pSprite_Background.SetPositionXY(UnityEngine.Vector2.zero);
            }

            // Max icon
            if (string.IsNullOrEmpty(m_pConfig.Asset_MaxIcon) == false)
            {
                m_pSprite_MaxIcon = TK2DFactory.Get.CreateSprite(
                    null,
                    m_pConfig.Asset_MaxIcon,
                    (float)LocalSpriteDepth.Max_Icon,
                    m_pGameObject_Parent.transform);

                m_pSprite_MaxIcon.SetPositionXY(m_pConfig.Pos_MaxIcon.V2);
            }

            m_pSprite_Needle = TK2DFactory.Get.CreateSprite(
                null,
                m_pConfig.Asset_Needle,
                (float)LocalSpriteDepth.Needle,
                m_pGameObject_Parent.transform);

            // Clipping mask
            m_pMask_Needle = TK2DFactory.Get.CreateMask(
                (float)LocalSpriteDepth.Mask_Start,
                (float)LocalSpriteDepth.Mask_End,
                false,
                m_pGameObject_Parent.transform);

            m_pMask_Needle.anchor = m_pConfig.Anchor_Mask;
            m_pMask_Needle.SetSize(m_pConfig.Size_Mask.V2);
            m_pMask_Needle.SetPositionXY(m_pConfig.Pos_Mask.V2);
        }

        /// <summary>
        /// Requires NeedleConfig to hold at least one point. NeedleConfig[0] is used at exactly 0,
        /// Last() at exactly 1, and the walk below handles everything in between.
        /// </summary>
        private void PositionNeedle()
        {
            // 0% at first needle-point, 100% at last needle point.
            if (m_f0to1_Progress == 0f)
            {
                ConfigData.NeedlePointConfig pInfo = m_pConfig.NeedleConfig[0];
                SetNeedlePositionAndRotation(pInfo.Pos.V2, pInfo.AngleInDegrees);
                return;
            }
            else
            {
                if (m_f0to1_Progress == 1f)
                {
                    ConfigData.NeedlePointConfig pInfo = m_pConfig.NeedleConfig.Last();
                    SetNeedlePositionAndRotation(pInfo.Pos.V2, pInfo.AngleInDegrees);
                    return;
                }
            }

            // Get interpolated position and rotation
            ConfigData.NeedlePointConfig pInfoA = null, pInfoB;

            // Find where we are in the sequence of needle points.
            foreach (var point in m_pConfig.NeedleConfig)
            {
                // When we have past the appropriate progress point, then we have found two points to interpolate between.
                if (m_f0to1_Progress <= point.ProgressAtPoint)
                {
                    pInfoB = point;

                    // Progress lies at or before the first point's ProgressAtPoint, so the needle
                    // snaps to that point.
                    if (pInfoA == null)
                    {
                        SetNeedlePositionAndRotation(pInfoB.Pos.V2, pInfoB.AngleInDegrees);
                    }
                    // Interpolate position and rotation, using progress between point A and point B for 0 to 1.
                    else if (pInfoB != null)
                    {
                        // Calculate point inbetween A and B.
                        float fInbetween_0to1 = (m_f0to1_Progress - pInfoA.ProgressAtPoint) /
                            (pInfoB.ProgressAtPoint - pInfoA.ProgressAtPoint);

                        UnityEngine.Vector2 vInterpolatedPosition = RALREVAN.Util.Math.GetInterpolatedVectorPosition(
                            pInfoA.Pos.V2, pInfoB.Pos.V2, fInbetween_0to1, true);

                        float fInterpolatedAngle = RALREVAN.Util.Math.GetInterpolatedValue(
                            pInfoA.AngleInDegrees, pInfoB.AngleInDegrees, fInbetween_0to1, true);

                        SetNeedlePositionAndRotation(vInterpolatedPosition, fInterpolatedAngle);
                    }

                    break;
                }

                // Remembers the last point below the progress as the lower end of the blend.
                pInfoA = point;
            }
        }

        private void SetNeedlePositionAndRotation(UnityEngine.Vector2 vPosition, float fAngleInDegress)
        {
            m_pSprite_Needle.SetPositionXY(vPosition);
            m_pSprite_Needle.SetRotation_Degrees(fAngleInDegress);
        }
        #endregion Internals

        #region Nested Classes
        public class ConfigData : RALREVAN.Util.JSON_BaseSimple
        {
            public ScreenVector2 Pos_Background;
            public string Asset_Background;

            public ScreenVector2 Pos_Mask;
            public ScreenVector2 Size_Mask;
            public tk2dBaseSprite.Anchor Anchor_Mask;

            public ScreenVector2 Pos_MaxIcon;
            public string Asset_MaxIcon;

            public string Asset_Needle;

            public List<NeedlePointConfig> NeedleConfig;

            public ConfigData()
            { }
            public ConfigData(bool callBasePost)
                : base(callBasePost)
            { }

            /// <summary>
            /// Every field is overwritten except Anchor_Mask and NeedleConfig, which are set only
            /// when their keys are present and not null.
            /// </summary>
            public override void Deserialize(SimpleJSON.JSONNode pNode)
            {
                this.Pos_Background = new ScreenVector2(false);
                this.Pos_Background.Deserialize(pNode["Pos_Background"]);
 
                this.Asset_Background = (string)pNode["Asset_Background"];

                this.Pos_Mask = new ScreenVector2(false);
                this.Pos_Mask.Deserialize(pNode["Pos_Mask"]);

                this.Size_Mask = new ScreenVector2(false);
                this.Size_Mask.Deserialize(pNode["Size_Mask"]);

                SimpleJSON.JSONNode pNode_Anchor = pNode["Anchor_Mask"];
                if (pNode_Anchor != null && pNode_Anchor != "null")
                {
                    // Enum.Parse matches a member name of tk2dBaseSprite.Anchor and throws on a
                    // string that names none.
                    this.Anchor_Mask = (tk2dBaseSprite.Anchor)Enum.Parse(
                    typeof(tk2dBaseSprite.Anchor),
                    pNode_Anchor.Value);
                }

                this.Pos_MaxIcon = new ScreenVector2(false);
                this.Pos_MaxIcon.Deserialize(pNode["Pos_MaxIcon"]);

                this.Asset_MaxIcon = (string)pNode["Asset_MaxIcon"];

                this.Asset_Needle = (string)pNode["Asset_Needle"];

                SimpleJSON.JSONNode pNode_NeedleConfig = pNode["NeedleConfig"];
                // When this key is absent or null, NeedleConfig stays null, and PositionNeedle
                // then cannot find any needle point.
                if (pNode_NeedleConfig != null && pNode_NeedleConfig != "null")
                {
                    SimpleJSON.JSONArray pArray_NeedleConfig = pNode_NeedleConfig.AsArray;
                    this.NeedleConfig = new List<NeedlePointConfig>(pArray_NeedleConfig.Count);

                    foreach (SimpleJSON.JSONNode pNode_PointConfig in pArray_NeedleConfig)
                    {
                        // Each point is built with this object's m_callBasePostReadOrganize value.
                        NeedlePointConfig pItem = new NeedlePointConfig(this.m_callBasePostReadOrganize);
                        pItem.Deserialize(pNode_PointConfig);
                        this.NeedleConfig.Add(pItem);
                    }
                }
            }

            #region Nested-Nested
            public class NeedlePointConfig : RALREVAN.Util.JSON_BaseSimple
            {
                /// <summary>
                /// Position of this point on the 0-to-1 progress scale, compared against the
                /// gauge's progress in PositionNeedle.
                /// </summary>
                public float ProgressAtPoint;
                public ScreenVector2 Pos;
                public float AngleInDegrees;

                public NeedlePointConfig()
                { }
                public NeedlePointConfig(bool callBasePost)
                    : base(callBasePost)
                { }

                public override void Deserialize(SimpleJSON.JSONNode pNode)
                {
                    this.ProgressAtPoint = pNode["ProgressAtPoint"].AsFloat;

                    this.Pos = new ScreenVector2(false);
                    this.Pos.Deserialize(pNode["Pos"]);

                    this.AngleInDegrees = pNode["AngleInDegrees"].AsFloat;
                }
            }
            #endregion Nested-Nested
        }

        /// <summary>
        /// The values resolve to Mask_Start 0, Needle 1, Mask_End 2, Max_Icon 3 and Background 4.
        /// LAST equals Background (4), so COUNT is 5.
        /// </summary>
        public enum LocalSpriteDepth
        {
            Mask_Start = 0,
            Needle,
            Mask_End,

            Max_Icon,
            
            Background,

            LAST = Background,
            COUNT,
        }

        public enum Orientation
        { 
            Up = 0,
            Down,
            Left,
            Right,
        }
        #endregion Nested Classes
    }// End of Class.
}// End of Namespace.
