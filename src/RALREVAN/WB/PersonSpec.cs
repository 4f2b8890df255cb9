using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RALREVAN;

namespace  RALREVAN.WB 
{
	/// <summary>
	/// Immutable settings for one townsperson, read once from a spec property dictionary. Required
	/// keys go through GetString, GetFloat or GetInt; the rest use the _Optional variants.
	/// </summary>
	public class PersonSpec
	{
		/// <summary>
		/// Base constructor.
		/// </summary>
		/// <param name="properties">Dictionary of properties from a spec defined in a combined static/remote data file read.</param>
		public PersonSpec(Dictionary<string, string> properties)
		{
			// The ID is also the suffix of the localization key in GetDisplayName, so renaming it
			// in data changes which name text is found.
			m_strUniquePersonID = properties.GetString("Unique Person ID");
			// When no skin is given, "default" is stored, so Skin is never null.
			m_strSkin = properties.GetString_Optional("Skin") ?? "default";
			// Optional values can be null here, and callers must handle that for every field read
			// with an _Optional getter except Skin and SpawnWeight.
			m_strPlaceholderText = properties.GetString_Optional("Placeholder Text");
			m_fTurnSpeed = properties.GetFloat("Turn Speed");
			m_fMinWalkSpeed = properties.GetFloat("Min Walk Speed");
			m_fMaxWalkSpeed = properties.GetFloat("Max Walk Speed");
			m_iCullingGridSize = properties.GetInt("Culling Grid Size");
			// A missing spawn weight reads as 0 rather than failing the load.
			m_iSpawnWeight = properties.GetInt_Optional("Spawn Weight",0);
			m_strArtAsset = properties.GetString("Art Asset");
			m_strAssetType = properties.GetString("Asset Type");
			// Angles is required, but FlippedAngles may be absent, so code that uses the flipped
			// set needs a null check.
			m_ary_fAngles = properties.GetFloatArray("Angles");
			m_ary_fFlippedAngles = properties.GetFloatArray_Optional("Flipped Angles");
			m_strStandardAnimation = properties.GetString_Optional("Standard Animation");
			m_strWaitingToGrantRewardAnimation = properties.GetString_Optional("Waiting To Grant Reward");
			m_strWaitingForResource = properties.GetString_Optional("Waiting For Resource");
			m_strBurstAnimation = properties.GetString_Optional("Burst Animation");
			// Burst time and speed are optional, so their fallback is whatever GetFloat_Optional
			// returns when the key is missing.
			m_fBurstTime = properties.GetFloat_Optional("Burst Time");
			m_fBurstSpeed = properties.GetFloat_Optional("Burst Speed");
			m_strInteractiveDecoration = properties.GetString_Optional("Interactive Decoration");
			m_strOwnedCarUniqueID = properties.GetString_Optional("Owned Car Unique ID");
			m_strInteractiveDecorationCalledIdleAnimation = properties.GetString_Optional("Interactive Decoration Called Idle Animation");
		}
		
		#region Accessors
		
		public string UniquePersonID
		{ 
			get 
			{ 
				return m_strUniquePersonID; 
			} 
		}
		
		public string Skin
		{ 
			get 
			{ 
				return m_strSkin; 
			} 
		}
		
		public float TurnSpeed
		{ 
			get 
			{ 
				return m_fTurnSpeed; 
			} 
		}
		
		public float MinWalkSpeed
		{ 
			get 
			{ 
				return m_fMinWalkSpeed; 
			} 
		}
		
		public float MaxWalkSpeed
		{ 
			get 
			{ 
				return m_fMaxWalkSpeed; 
			} 
		}
		
		public int CullingGridSize
		{ 
			get 
			{ 
				return m_iCullingGridSize; 
			} 
		}
		
		public int SpawnWeight
		{ 
			get 
			{ 
				return m_iSpawnWeight; 
			} 
		}
		
		public string ArtAsset
		{ 
			get 
			{ 
				return m_strArtAsset; 
			} 
		}
		
		public string AssetType
		{ 
			get 
			{ 
				return m_strAssetType; 
			} 
		}
		
		public float[] Angles
		{ 
			get 
			{ 
				return m_ary_fAngles; 
			} 
		}
		
		public float[] FlippedAngles
		{ 
			get 
			{ 
				return m_ary_fFlippedAngles; 
			} 
		}
		
		public string StandardAnimation
		{ 
			get 
			{ 
				return m_strStandardAnimation; 
			} 
		}

		public string WaitingToGrantRewardAnimation
		{ 
			get 
			{ 
				return m_strWaitingToGrantRewardAnimation; 
			} 
		}

		public string WaitingForResource
		{ 
			get 
			{ 
				return m_strWaitingForResource; 
			} 
		}

		public string BurstAnimation
		{ 
			get 
			{ 
				return m_strBurstAnimation; 
			} 
		}

		public float BurstTime
		{ 
			get 
			{ 
				return m_fBurstTime; 
			} 
		}

		public float BurstSpeed
		{ 
			get 
			{ 
				return m_fBurstSpeed; 
			} 
		}
		
		public string PlaceholderText
		{ 
			get 
			{ 
				return m_strPlaceholderText; 
			} 
		}

		public string InteractiveDecoration
		{ 
			get 
			{ 
				return m_strInteractiveDecoration; 
			} 
		}

		public string InteractiveDecorationCalledIdleAnimation
		{ 
			get 
			{ 
				return m_strInteractiveDecorationCalledIdleAnimation; 
			} 
		}

		public string OwnedCarUniqueID
		{ 
			get 
			{ 
				return m_strOwnedCarUniqueID; 
			} 
		}
		#endregion
		
		#region Public Methods

		/// <summary>
		/// Returns the localized name, or the raw ID in double quotes when the key has no text. The
		/// quotes make an untranslated name easy to see in game.
		/// </summary>
		public string GetDisplayName()
		{
			// The key is the tuning prefix followed by the person ID. For example, prefix "Name_"
			// and ID "baker" give the key "Name_baker".
			string strLocalizedName = (JSONData.Get.Tuning_WB.PersonNameTextKeyPrefix + m_strUniquePersonID).LocalizeKey();
			return strLocalizedName ?? $"\"{m_strUniquePersonID}\"";
		}

		#endregion
		
		#region Private and Protected Members

		/// <summary>
		/// The unique ID of the specific person.
		/// </summary>
		private string m_strUniquePersonID;

		/// <summary>
		/// The prefab (skin) that should be applied to this person.
		/// </summary>
		private string m_strSkin;

		/// <summary>
		/// How fast the person turns between directions.
		/// </summary>
		private float m_fTurnSpeed;

		/// <summary>
		/// The slowest that the person should walk.
		/// </summary>
		private float m_fMinWalkSpeed;

		/// <summary>
		/// The fastest that the person should walk.
		/// </summary>
		private float m_fMaxWalkSpeed;

		/// <summary>
		/// This controls how finegrained the calculations are to see if a person should
		/// currently be visible to the player, or if the person is outside of view,
		/// specified in GRID UNITS.
		/// </summary>
		private int m_iCullingGridSize;

		/// <summary>
		/// Spawn weight, 0 when not set in data.
		/// </summary>
		private int m_iSpawnWeight;

		/// <summary>
		/// The asset representing this person.
		/// </summary>
		private string m_strArtAsset;

		/// <summary>
		/// "1D", "4D". "8D", "16D"
		/// </summary>
		private string m_strAssetType;

		/// <summary>
		/// The angles to rotate the asset left to right, where animation index zero is used for each
		/// set of frames.
		/// </summary>
		private float [] m_ary_fAngles;

		/// <summary>
		/// The angles to rotate the asset left to right, where animation index zero is used for each
		/// set of frames.
		/// </summary>
		private float [] m_ary_fFlippedAngles;

		/// <summary>
		/// The name of the default animation to play back for this person.
		/// </summary>
		private string m_strStandardAnimation;

		/// <summary>
		/// The name of the animation to play back if this person is done with her "Standard Animation",
        /// needs anything and is ready to grant a reward, but still has time before leaving the screen.
		/// </summary>
		private string m_strWaitingToGrantRewardAnimation;

		/// <summary>
		/// The name of the animation to play back if this person is done with her "Standard Animation",
		/// needs a resource and is waiting for the resource to come from a different interactive decoration.
		/// </summary>
		private string m_strWaitingForResource;

		/// <summary>
		/// Name of the animation that goes with the speed burst below.
		/// </summary>
		private string m_strBurstAnimation;

		/// <summary>
		/// How long, in seconds, that this person should have the new speed (below) before
		/// returning to normal speed.
		/// </summary>
		private float m_fBurstTime;

		/// <summary>
		/// The speed that we set when the "TappedDuringAnimation" animation is played.
		/// </summary>
		private float m_fBurstSpeed;

		/// <summary>
		/// Text to show above the person's head when there is no suitable text for localization.
		/// </summary>
		private string m_strPlaceholderText;

		/// <summary>
		/// The unique interactive decoration that the person is interacting with. There is only
		/// one person tied to each interactive decoration, and the mapping is defined in the
		/// person spec. The ID here should correspond with a key in the Interactive_Decorations.spec
		/// file.
		/// </summary>
		private string m_strInteractiveDecoration;

		/// <summary>
		/// The animation to play when getting an animation from an interactive decoration while this
		/// person is visibile AND not triggering a custom animation (like for Ted and pharmacy). If
		/// nothing is specified, the person will just continue her normal animation.
		/// </summary>
		private string m_strInteractiveDecorationCalledIdleAnimation;

		/// <summary>
		/// Links to a specific car.
		/// </summary>
		private string m_strOwnedCarUniqueID;

		#endregion
	}
}
