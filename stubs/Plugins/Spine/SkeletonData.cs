// Stands in for Spine's runtime data (SkeletonData, Animation, Skin, AtlasPage, ExposedList, Event): names and durations read from the skeleton JSON; no meshes, bones or atlases.
namespace Spine
{
	using System;
	using System.Collections.Generic;
	using System.Text.Json;

	/// <summary>
	/// The animations and skins of one skeleton export, read from its JSON text.
	/// </summary>
	public class SkeletonData
	{
		private List<Animation> m_lst_pAnimations = new List<Animation>();
		private List<Skin> m_lst_pSkins = new List<Skin>();

		/// <summary>
		/// Reads the "skins" (object or array form) and "animations" sections. An animation lasts
		/// until its last key: the largest "time" found anywhere in its timelines.
		/// </summary>
		public static SkeletonData FromJson(string strJson)
		{
			SkeletonData pData = new SkeletonData();
			using (JsonDocument pDoc = JsonDocument.Parse(strJson))
			{
				JsonElement pRoot = pDoc.RootElement;
				JsonElement pSkins;
				if (pRoot.TryGetProperty("skins", out pSkins))
				{
					if (pSkins.ValueKind == JsonValueKind.Object)
					{
						foreach (JsonProperty pSkin in pSkins.EnumerateObject())
							pData.m_lst_pSkins.Add(new Skin(pSkin.Name));
					}
					else if (pSkins.ValueKind == JsonValueKind.Array)
					{
						foreach (JsonElement pSkin in pSkins.EnumerateArray())
							pData.m_lst_pSkins.Add(new Skin(pSkin.GetProperty("name").GetString()));
					}
				}
				JsonElement pAnimations;
				if (pRoot.TryGetProperty("animations", out pAnimations))
				{
					foreach (JsonProperty pAnimation in pAnimations.EnumerateObject())
						pData.m_lst_pAnimations.Add(new Animation(pAnimation.Name, LastKeyTime(pAnimation.Value)));
				}
			}
			return pData;
		}

		private static float LastKeyTime(JsonElement pElement)
		{
			float fMax = 0f;
			if (pElement.ValueKind == JsonValueKind.Object)
			{
				foreach (JsonProperty pProperty in pElement.EnumerateObject())
				{
					if (pProperty.Name == "time" && pProperty.Value.ValueKind == JsonValueKind.Number)
						fMax = Math.Max(fMax, pProperty.Value.GetSingle());
					else
						fMax = Math.Max(fMax, LastKeyTime(pProperty.Value));
				}
			}
			else if (pElement.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement pItem in pElement.EnumerateArray())
					fMax = Math.Max(fMax, LastKeyTime(pItem));
			}
			return fMax;
		}

		/// <summary>
		/// Null when no animation has that name.
		/// </summary>
		public Animation FindAnimation(string strAnimationName)
		{
			foreach (Animation pAnimation in m_lst_pAnimations)
			{
				if (pAnimation.Name == strAnimationName)
					return pAnimation;
			}
			return null;
		}

		/// <summary>
		/// Null when no skin has that name.
		/// </summary>
		public Skin FindSkin(string strSkinName)
		{
			foreach (Skin pSkin in m_lst_pSkins)
			{
				if (pSkin.Name == strSkinName)
					return pSkin;
			}
			return null;
		}
	}

	public class Animation
	{
		public Animation(string strName, float fDuration)
		{
			Name = strName;
			Duration = fDuration;
		}

		public string Name { get; private set; }
		public float Duration { get; set; }
	}

	public class Skin
	{
		public Skin(string strName)
		{
			Name = strName;
		}

		public string Name { get; private set; }
	}

	/// <summary>
	/// Named by the project's TextureLoader interface; nothing loads atlas pages here.
	/// </summary>
	public class AtlasPage
	{
	}

	/// <summary>
	/// Named by the project's Timeline interface.
	/// </summary>
	public class ExposedList<T>
	{
	}

	/// <summary>
	/// Named by the project's Timeline interface.
	/// </summary>
	public class Event
	{
	}
}
