/*
 * Builds a pair of two-dimensional vectors, one for landscape and one for portrait, from a JSON
 * block with several alternative sources. Deserialize parses the block into raw fields: a
 * ScreenMap of screen keys to float arrays, nested Landscape, Portrait, X, Y and Adjustment blocks
 * that resolve themselves recursively, a Context with type and anchors, or a TreatmentInfo string
 * array. PostReadOrganize picks one source, adds any Adjustment, multiplies by Scale, and clears
 * the raw fields. Context-based sources ask TreatmentSpecManager for sizes or positions. V2 and
 * SetV2 work on whichever vector matches the current orientation, while the other accessors
 * address one orientation explicitly.
 */
namespace RALREVAN
{
	using System.Collections.Generic;
	using SimpleJSON;
	using RALREVAN.Util;
	using UnityEngine;

	public class ScreenVector2 : JSON_BaseSimple
	{
		public Dictionary<string, float[]> ScreenMap;
		public ScreenVector2 Landscape;
		public ScreenVector2 Portrait;
		/// <summary>
		/// Nested blocks whose resolved x (from X) and y (from Y) are combined per orientation.
		/// </summary>
		public ScreenVector2 X;
		public ScreenVector2 Y;
		/// <summary>
		/// An optional nested vector added to the chosen result before scaling.
		/// </summary>
		public ScreenVector2 Adjustment;
		/// <summary>
		/// Multiplies both resolved vectors at the end of PostReadOrganize, so the default of 1
		/// leaves them unchanged.
		/// </summary>
		public float Scale = 1.0f;
		/// <summary>
		/// Positional form: Type, Context, then optional Anchor, ContainerContext and
		/// ContainerAnchor. At least two entries are needed.
		/// </summary>
		public string[] TreatmentInfo;

		string Type;
		string Context;
		PositionAnchor Anchor;
		string ContainerContext;
		PositionAnchor ContainerAnchor;

		Vector2 m_V2_Landscape;
		Vector2 m_V2_Portrait;

        public ScreenVector2() : base() { }
        public ScreenVector2(bool callBasePost) : base(callBasePost) { }

        public Vector2 V2
        {
            get
            {
                return DeviceOrientationHandler.IsLandscape ? m_V2_Landscape : m_V2_Portrait;
            }
        }
		
        /// <summary>
        /// Returns the landscape vector regardless of the device's current orientation.
        /// </summary>
        public Vector2 V2_Landscape
		{
			get
			{
				return m_V2_Landscape;
			}
		}

        public Vector2 V2_Portrait
        {
            get
            {
                return m_V2_Portrait;
            }
        }

		public override void Deserialize(JSONNode pNode)
		{
			JSONNode childNode = pNode["ScreenMap"];
			if((childNode != null) && (childNode != "null"))
			{
				JSONClass childObject = childNode.AsObject;
				int iSize = childObject.Count;

				ScreenMap = new Dictionary<string, float[]>(iSize);

				foreach(var pair in childObject)
				{
					JSONNode element = pair.Value;
					JSONArray jsonArray = element.AsArray;
					int arraySize = jsonArray.Count;
					float[] values = new float[arraySize];
					for(int i = 0; i < arraySize; i++)
					{
						values[i] = jsonArray[i].AsFloat;
					}

					ScreenMap.Add(pair.Key, values);
				}
			}

			childNode = pNode["Landscape"];
			if((childNode != null) && (childNode != "null"))
			{
				Landscape = new ScreenVector2(false);
				Landscape.Deserialize(childNode);
			}

			childNode = pNode["Portrait"];
			if((childNode != null) && (childNode != "null"))
			{
				Portrait = new ScreenVector2(false);
				Portrait.Deserialize(childNode);
			}

			childNode = pNode["X"];
			if((childNode != null) && (childNode != "null"))
			{
				X = new ScreenVector2(false);
				X.Deserialize(childNode);
			}

			childNode = pNode["Y"];
			if((childNode != null) && (childNode != "null"))
			{
				Y = new ScreenVector2(false);
				Y.Deserialize(childNode);
			}

			childNode = pNode["Adjustment"];
			if((childNode != null) && (childNode != "null"))
			{
				Adjustment = new ScreenVector2(false);
				Adjustment.Deserialize(childNode);
			}

			// Type and the anchors are read only when Context is non-empty. Missing anchors
			// default to MiddleCenter, and ContainerAnchor is set only when ContainerContext is
			// given.
			Context = (string)pNode["Context"];
			if(string.IsNullOrEmpty(Context) == false)
			{
				Type = (string)pNode["Type"];

				string strAnchor = (string)pNode["Anchor"];
				if(string.IsNullOrEmpty(strAnchor) == false)
				{
					Anchor = strAnchor.ToEnum<PositionAnchor>();
				}
				else
				{
					Anchor = PositionAnchor.MiddleCenter;
				}

				ContainerContext = (string)pNode["ContainerContext"];
				if(string.IsNullOrEmpty(ContainerContext) == false)
				{
					strAnchor = (string)pNode["ContainerAnchor"];
					if(string.IsNullOrEmpty(strAnchor) == false)
					{
						ContainerAnchor = strAnchor.ToEnum<PositionAnchor>();
					}
					else
					{
						ContainerAnchor = PositionAnchor.MiddleCenter;
					}
				}
			}
		
			childNode = pNode["TreatmentInfo"];
			if((childNode != null) && (childNode != "null"))
			{
				JSONArray childArray = childNode.AsArray;

				int iSize = childArray.Count;
				TreatmentInfo = new string[iSize];

				int j =0;
                foreach (JSONNode child in childArray) {
					// Each array element's string value is stored in order.
					TreatmentInfo[j] = child.Value;
					j++;
				}
			}

			PostReadOrganize();
		}

        public override void PostReadOrganize()
        {
            base.PostReadOrganize();

            // Precedence is X/Y, then Landscape/Portrait, then TreatmentInfo, then Context, then
            // ScreenMap. X requires Y.
            if (X != null)
            {
                // GetV2 reads each child for a specific orientation, unaffected by the current
                // one. For example, X resolving to (5, 0) and Y to (0, 9) give (5, 9).
                m_V2_Landscape = new Vector2(X.GetV2(true).x, Y.GetV2(true).y);
                m_V2_Portrait = new Vector2(X.GetV2(false).x, Y.GetV2(false).y);
            }
            else if (Landscape != null)
            {
                m_V2_Landscape = Landscape.V2_Landscape;
                // Without a Portrait block, the Landscape vector serves both orientations.
                m_V2_Portrait = (Portrait != null) ? Portrait.V2_Portrait : m_V2_Landscape;
            }
            else if (TreatmentInfo != null)
            {
                // Example: ["Size", "Panel"] sets Type to Size and Context to Panel, and both
                // anchors default to MiddleCenter.
                Type = TreatmentInfo[0];
                Context = TreatmentInfo[1];

                if (TreatmentInfo.Length > 2)
                {
                    Anchor = TreatmentInfo[2].ToEnum<PositionAnchor>();
                }
                else
                {
                    Anchor = PositionAnchor.MiddleCenter;
                }

                if (TreatmentInfo.Length > 3)
                {
                    ContainerContext = TreatmentInfo[3];
                }

                if (TreatmentInfo.Length > 4)
                {
                    ContainerAnchor = TreatmentInfo[4].ToEnum<PositionAnchor>();
                }
                else
                {
                    ContainerAnchor = PositionAnchor.MiddleCenter;
                }

                CacheVectorFromTreatmentSpec();
            }
            else if (string.IsNullOrEmpty(Context) == false)
            {
                // Type, Anchor and the container fields were already set from the JSON in
                // Deserialize.
                CacheVectorFromTreatmentSpec();
            }
            else if (ScreenMap != null)
            {
				int iScreenKeys = Util.Screen.ScreenKeys.Length;
                bool bFoundMatchingContext = false;

                float[] f;
                for (int i = 0; i < iScreenKeys; i++)
                {
                    if (ScreenMap.TryGetValue(Util.Screen.ScreenKeys[i], out f))
                    {
                        // The first Screen.ScreenKeys entry found in ScreenMap gives its first two
                        // floats to both orientations. Any further elements are ignored.
                        m_V2_Landscape = new Vector2(f[0], f[1]);
                        m_V2_Portrait = m_V2_Landscape;
                        bFoundMatchingContext = true;
                        break;
                    }
                }
            }

            if (Adjustment != null)
            {
                // Applied after whichever source was chosen, and before Scale. For example, a base
                // of (10, 20), an Adjustment of (2, -4) and a Scale of 2 give (24, 32).
                m_V2_Landscape += Adjustment.GetV2(true);
                m_V2_Portrait += Adjustment.GetV2(false);
            }

            m_V2_Landscape *= Scale;
            m_V2_Portrait *= Scale;

            ScreenMap = null;
            Landscape = null;
            Portrait = null;
            X = null;
            Y = null;
            Adjustment = null;
            TreatmentInfo = null;
            Type = null;
            Context = null;
            ContainerContext = null;
            // Organized once: the source data is dropped, so the owner's walk passes this by.
            DisableBasePostReadOrganize();
        }

		/// <summary>
		/// Fills both cached vectors from TreatmentSpecManager using Type, Context and the anchors.
		/// A Type other than "Size" or "Position" leaves the vectors unchanged.
		/// </summary>
		void CacheVectorFromTreatmentSpec()
		{
			if(Type == "Size")
			{
                m_V2_Landscape = TreatmentSpecManager.Get.GetSize(Context, true).Value;
                m_V2_Portrait = TreatmentSpecManager.Get.GetSize(Context, false).Value;
			}
			else if(Type == "Position")
			{
				// With a container context, each orientation's position is passed through
				// RelativeTo with the container's context and anchor for that same orientation.
				if(ContainerContext != null)
				{
                    m_V2_Landscape = TreatmentSpecManager.Get.GetPosition(Context, Anchor, true).Value.RelativeTo(ContainerContext, ContainerAnchor, true);
                    m_V2_Portrait = TreatmentSpecManager.Get.GetPosition(Context, Anchor, false).Value.RelativeTo(ContainerContext, ContainerAnchor, false);
				}
				else
				{
                    m_V2_Landscape = TreatmentSpecManager.Get.GetPosition(Context, Anchor, true).Value;
                    m_V2_Portrait = TreatmentSpecManager.Get.GetPosition(Context, Anchor, false).Value;
				}
			}
		}

        public new ScreenVector2 Clone()
        {
			// Only the two resolved vectors are copied; Scale and the source fields keep their
			// defaults in the clone.
			ScreenVector2 clone = new ScreenVector2();
			

            clone.m_V2_Landscape = m_V2_Landscape;
            clone.m_V2_Portrait = m_V2_Portrait;

			return clone;
		}

		public Vector2 GetV2_Landscape()
		{
			return m_V2_Landscape;
		}

		public Vector2 GetV2_Portrait()
		{
			return m_V2_Portrait;
		}

        /// <summary>
        /// Lets a parent read a child for a specific orientation, as PostReadOrganize does for X, Y
        /// and Adjustment.
        /// </summary>
        public Vector2 GetV2(bool bIsLandscape)
        {
            return bIsLandscape ? m_V2_Landscape : m_V2_Portrait;
        }

        public void SetV2_Landscape(Vector2 v)
        {
            m_V2_Landscape = v;
        }

        public void SetV2_Portrait(Vector2 v)
        {
            m_V2_Portrait = v;
        }

        /// <summary>
        /// Writes only the vector for the current orientation and leaves the other one unchanged.
        /// </summary>
        public void SetV2(Vector2 v)
        {
            if (DeviceOrientationHandler.IsLandscape)
            {
                m_V2_Landscape = v;
            }
            else
            {
                m_V2_Portrait = v;
            }
        }
    }
}
