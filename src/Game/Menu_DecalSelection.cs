using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.Util;
using RALREVAN.WB;
using ResourceLoadingManager = RALREVAN.WB.ResourceLoadingManager;

namespace Game
{
/// <summary>
/// This is the Game-specific version of the Edit Structure Skin Menu.
/// </summary>
public class Menu_DecalSelection : RALREVAN.WB2D.Menu_DecalSelection
{
	#region Singleton
	private static Menu_DecalSelection s_instance;
	#endregion

	#region Member Data
	private tk2dSpriteFromTexture m_pSprite_TitleImage;
	private long m_lTitleImageAssetHandle = -1L;
	#endregion
	
	#region Constructors
	public Menu_DecalSelection ()
	{
		// The latest constructed instance becomes the one returned by Get.
		s_instance = this;
	}

	~Menu_DecalSelection()
	{
		if (object.ReferenceEquals(s_instance, this))
		{
			s_instance = null;
		}
	}
	#endregion
	
	#region JSON Helper Classes
	public class JSON_Config : JSON_Base
	{
		public ScreenBool ButtonsEnabledWithTutorialDialogShowing;
	}
	#endregion

	#region Singleton Access
	public static Menu_DecalSelection Get
	{
		get { return s_instance; }
	}
	#endregion
	
	public override void Destroy()
	{
		// Game-specific memory cleanup:
		if (m_lTitleImageAssetHandle != -1L)
		{
			ResourceLoadingManager.Get.UnloadAsset(m_lTitleImageAssetHandle);
			m_lTitleImageAssetHandle = -1L;
		}
		MTLTK2D.SafeDestroy(ref m_pSprite_TitleImage);

		base.Destroy();
	}
	
	protected override void RefreshEnableStateOfDecalButtons()
	{
		// Buttons are enabled unless a tutorial character dialog is showing
		// and the config doesn't allow it:
		bool bButtonsShouldBeEnabled = 
			JSONData.Get.Menus_Game.DecalSelection.ButtonsEnabledWithTutorialDialogShowing.Bool || 
				!DirectorScriptRunner.Get.IsShowingCharacterDialog();
			
		foreach ( RALREVAN.TK2D.Button pButton in DecalButtons )
		{
			pButton.SetColliderEnable( bButtonsShouldBeEnabled );
		}
	}
	
	#region Factory: Title Image 
	protected override void CreateTitleImage()
	{
		// Load title image:
		ResourceLoadingManager.Get.BeginLoadingTextureFromRuntimeBundle(Config.Asset_TitleImage, out m_lTitleImageAssetHandle);

		// Update the image once it's loaded:
		RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_ShowTitleImage()));
	}
	
	private IEnumerator Handle_ShowTitleImage()
	{
		// Yield till the title image's been loaded:
		yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ResourceLoadingManager.Get.WaitForAssetToLoad(m_lTitleImageAssetHandle)));

		// Push the render layer for the title image sprite.
		MTLTK2D.Get.PushRenderLayer(9);
		
		// Get the texture from the resource manager and create a sprite:
		Texture2D pTexture = ResourceLoadingManager.Get.GetAssetIfLoaded(m_lTitleImageAssetHandle) as Texture2D;
		// If the load produced no Texture2D, the cast gives null.
		m_pSprite_TitleImage = TK2DFactory.Get.CreateSpriteFromTexture(pTexture, 30f, PositionParent.transform);
		m_pSprite_TitleImage.SetPositionXY(Config.Pos_TitleImage.V2);
		MTLTK2D.Get.PopRenderLayer();
	}
	#endregion
}
}
