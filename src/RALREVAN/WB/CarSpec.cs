/*
 * Parses one car type's driving, view and bounce settings from a property row into read-only
 * values. Bounce heights are read per road material, so the road specs in WorldObjectSpecManager
 * must be loaded before any CarSpec is built, and the row needs a pair of bounce columns for every
 * material.
 */
namespace RALREVAN.WB
{
	using System.Collections.Generic;
	using UnityEngine;

	public class CarSpec
	{
		public CarSpec (Dictionary<string,string> properties)
		{
			m_strUniqueCarID= properties.GetString("Unique Car ID");
			m_fDriveSpeed = properties.GetFloat ("Drive Speed");
			m_fAcceleration = properties.GetFloat ("Acceleration");
			m_fLength = properties.GetFloat ("Length");
			m_iCullingGridSize = properties.GetInt("Culling Grid Size");
			m_bClickable = properties.GetBool_Optional ("Clickable");
			m_strArtAssetPrefix = properties.GetString ("Art Asset Prefix");
			m_fTurnRadius = properties.GetFloat ("Turn Radius");
			m_ary_fAngles = properties.GetFloatArray ("Angles");
			m_ary_fFlippedAngles = properties.GetFloatArray_Optional ("Flipped Angles");
			m_fMinimumSpeedForParking = properties.GetFloat ("Minimum Speed For Parking");
			m_fHasSignalingAssets= properties.GetBool ("Has Signaling Assets");
			m_fBounceCyclesPerSecondMultiplier = properties.GetFloat ("Bounce Cycles Per Second Multiplier");
			m_dct_strRoad_to_fCarBounceHeight = new Dictionary<string, float>();
			m_dct_strRoad_to_fWheelBounceHeight = new Dictionary<string, float>();

			// One pair of keys per road spec: a road whose Material is M reads "Bounce Max Height
			// Offset For Car (M)" and "Bounce Max Height Offset For Wheels (M)".
			for( int ii = 0; ii < WorldObjectSpecManager.Get.GetNumRoadSpecs(); ii++ )
			{
				RoadSpec pRoadSpec= WorldObjectSpecManager.Get.GetRoadSpec(ii);
				string strMaterial = pRoadSpec.Material;
				
				// Indexer assignment rather than Add, so two road specs sharing a material keep
				// the later spec's values instead of throwing.
				m_dct_strRoad_to_fCarBounceHeight[strMaterial] = properties.GetFloat("Bounce Max Height Offset For Car (" + strMaterial + ")");
				m_dct_strRoad_to_fWheelBounceHeight[strMaterial] = properties.GetFloat ("Bounce Max Height Offset For Wheels (" + strMaterial + ")");
			}

			// The optional reader yields a nullable Vector2; when it is null the offset falls back
			// to Vector2.zero.
			m_vGridOffsetForView = properties.GetVector2_Optional("Grid Offset For View") ?? Vector2.zero;
		}
		
		public string UniqueCarID { get { return m_strUniqueCarID; } }
		public float DriveSpeed { get { return m_fDriveSpeed; } }
		public float Acceleration { get { return m_fAcceleration; } }
		public float Length { get { return m_fLength; } }
		public int CullingGridSize{ get{ return m_iCullingGridSize; } }
		public bool Clickable { get { return m_bClickable; } }
		public string ArtAssetPrefix { get { return m_strArtAssetPrefix; } }
		public float TurnRadius { get { return m_fTurnRadius; } }
		/// <summary>
		/// The stored arrays are returned as they are, so a caller that changes an element changes
		/// this spec's data.
		/// </summary>
		public float[] Angles { get { return m_ary_fAngles; } }
		public float[] FlippedAngles { get { return m_ary_fFlippedAngles; } }
		public float MinimumSpeedForParking { get { return m_fMinimumSpeedForParking; } }
		public bool HasSignalingAssets { get {return m_fHasSignalingAssets; } }
		public float BounceCyclesPerSecondMultiplier { get {return m_fBounceCyclesPerSecondMultiplier; } }
		/// <summary>
		/// The bounce maps are likewise returned directly, so changes made through them affect this
		/// spec.
		/// </summary>
		public Dictionary<string, float> CarBounceHeights { get { return m_dct_strRoad_to_fCarBounceHeight; } }
		public Dictionary<string, float> WheelBounceHeights { get { return m_dct_strRoad_to_fWheelBounceHeight; } }
		public Vector2 GridOffsetForView { get { return m_vGridOffsetForView; } }
	
		#region Private Data
		private string m_strUniqueCarID;
		private float m_fDriveSpeed;
		private float m_fAcceleration;
		private float m_fLength;
		private int m_iCullingGridSize;
		private bool m_bClickable;
		private string m_strArtAssetPrefix;
		private float m_fTurnRadius;
		private float[] m_ary_fAngles;
		private float[] m_ary_fFlippedAngles;
		private float m_fMinimumSpeedForParking;
		private bool m_fHasSignalingAssets;
		private float m_fBounceCyclesPerSecondMultiplier;
		private Dictionary<string, float> m_dct_strRoad_to_fCarBounceHeight;
		private Dictionary<string, float> m_dct_strRoad_to_fWheelBounceHeight;
		private Vector2 m_vGridOffsetForView;
		#endregion
	}
}
