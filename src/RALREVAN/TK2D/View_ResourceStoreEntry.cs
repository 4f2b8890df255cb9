/*
 * Builds one entry of a resource store grid from a JSON layout and a purchasable product.
 * JSON_Config.Deserialize reads the grid size, spacing, assets, anchors, colours and text
 * settings. The constructor creates the button, texts and sprites under a new root. It offsets
 * every element by the cell its index falls in, then moves all of them under an object below the
 * button so the button's "Default" animation carries them as one group. A click disables the
 * button, waits for its scale animation, calls the supplied callback with the entry's index, then
 * re-enables it.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using RALREVAN.Util;

namespace RALREVAN.TK2D {

	///<summary>
	/// A <see cref="IDestroyable">destroyable</see> view class that serves as an item that 
	/// can be added to a list View.
	///</summary>
	public class View_ResourceStoreEntry : IDestroyable {

		///<summary>
		/// JSON configuration class for <see cref="View_ResourceStoreEntry">View_ResourceStoreEntry</see>.
		///</summary>
		public class JSON_Config : RALREVAN.Util.JSON_BaseSimple {

			// Grid
			public int    NumberOfRows;
			/// <summary>
			/// Divisor for the constructor's column and row computation, so it must not be zero.
			/// </summary>
			public int    NumberOfColumns;

			public ScreenVector2 Pos_FirstAmount;
			/// <summary>
			/// Distance between neighbouring cells; multiplied by an entry's column and row to get
			/// its offset.
			/// </summary>
			public ScreenVector2 Spacing_Amounts;

			// Background
			public string             Background_Asset;
			public ScreenVector2      Pos_Background;
			public ScreenVector2      Background_Size;
			public tk2dBaseSprite.Anchor Background_Anchor;

			// Price Background
			public string        Background_Price_Asset;
			public ScreenVector2 Pos_Background_Price;
			public ScreenVector2 Background_Price_Size;
			public tk2dBaseSprite.Anchor Background_Price_Anchor;
			public float         Background_Price_Rotation;

			// Currency Symbol Icon
			public ScreenVector2 Pos_Currency_Icon;

			// Amount Image Icon
			public Dictionary<string, string[]> Assets_AmountImagesByResource;
			public ScreenVector2 Pos_AmountImage;

			// Ray Icon
			public ScreenVector2 Pos_Icon_Rays;
			public string        Icon_Rays_Asset;
			public List<int> Color_Rays;    // Encoded color

			// Texts
			public RALREVANText.JSON_TextConfig TextConfig_Title;
			public RALREVANText.JSON_TextConfig TextConfig_Amount;
			public RALREVANText.JSON_TextConfig TextConfig_Amount_Price;
			public float Text_Amount_Price_Rotation;

			//--------------------------------------
			public JSON_Config() {}

			//--------------------------------------
			public override void Deserialize(SimpleJSON.JSONNode pNode) {

				// Must initialize all class instances, 
				// else it'll be null and cause exceptions.
				this.Pos_FirstAmount        = new ScreenVector2(false);
				this.Spacing_Amounts        = new ScreenVector2(false);
				this.Pos_Background         = new ScreenVector2(false);
				this.Pos_Background_Price   = new ScreenVector2(false);
				this.Pos_Currency_Icon      = new ScreenVector2(false);
				this.Background_Size        = new ScreenVector2(false);
				this.Background_Price_Size  = new ScreenVector2(false);
				this.Pos_AmountImage        = new ScreenVector2(false);
				this.Pos_Icon_Rays          = new ScreenVector2(false);
				this.TextConfig_Title       = new RALREVANText.JSON_TextConfig(false);
				this.TextConfig_Amount      = new RALREVANText.JSON_TextConfig(false);
				this.TextConfig_Amount_Price = new RALREVANText.JSON_TextConfig(false);

				// Helps prevent mis-typing with the Keys
				string Key = "";

				//--------------------------------------
				// Deserialize basic values

				Key = "NumberOfRows";
				this.NumberOfRows        = pNode[Key].AsInt;

				Key = "NumberOfColumns";
				this.NumberOfColumns     = pNode[Key].AsInt;

				Key = "Text_Amount_Price_Rotation";
				this.Text_Amount_Price_Rotation = pNode[Key].AsFloat;

				Key = "Background_Price_Rotation";
				this.Background_Price_Rotation = pNode[Key].AsFloat;

				//----------------------------
				// Deserialize color values

				Key = "Color_Rays";
				// Copies every JSON element as an int, in order, into the ray colour list.
				SimpleJSON.JSONArray rayColors  = pNode[Key].AsArray;
				this.Color_Rays = new List<int>(rayColors.Count);
				for(int i=0; i<rayColors.Count; ++i) {
					this.Color_Rays.Add(rayColors[i].AsInt);
				}

				//----------------------------
				// Deserialize string values

				Key = "Background_Asset";
				this.Background_Asset   = pNode[Key].Value;

				Key = "Background_Price_Asset";
				this.Background_Price_Asset = pNode[Key].Value;

				Key = "Icon_Rays_Asset";
				this.Icon_Rays_Asset    = pNode[Key].Value;

				// Amount Images:
				Key = "Assets_AmountImagesByResource";
				SimpleJSON.JSONClass resourceToImages = pNode[Key].AsObject;
				this.Assets_AmountImagesByResource = new Dictionary<string, string[]>(resourceToImages.Count);
				foreach(KeyValuePair<string, SimpleJSON.JSONNode> kvp in resourceToImages) {
					SimpleJSON.JSONArray jsonArray_images = kvp.Value.AsArray;
					int size = jsonArray_images.Count;
					string[] finalArray = new string[size];

					// The array is stored before it is filled; the dictionary holds the same
					// reference, so the loop below fills the stored entry.
					this.Assets_AmountImagesByResource.Add(kvp.Key, finalArray);

					for(int i=0; i<size; ++i) {
						finalArray[i] = jsonArray_images[i].Value;
					}
				}


				//--------------------------------------------
				// Deserialize the Tk2dBaseSprite.Anchor values
				// For more info about manually parsing enums:
				// http://stackoverflow.com/questions/16100/how-can-i-convert-a-string-to-an-enum-in-c-sharp
				Key = "Background_Anchor";
				// Enum.Parse throws if the string is missing or doesn't match an anchor name,
				// matching case as written.
				this.Background_Anchor  = (tk2dBaseSprite.Anchor)System.Enum.Parse( typeof(tk2dBaseSprite.Anchor), pNode[Key].Value);

				Key = "Background_Price_Anchor";
				this.Background_Price_Anchor = (tk2dBaseSprite.Anchor)System.Enum.Parse( typeof(tk2dBaseSprite.Anchor), pNode[Key].Value);


				//--------------------------------------
				// Parse the ScreenVector2s

				Key = "Pos_FirstAmount";
				// Each ScreenVector2 was created above, so Deserialize runs on a fresh instance.
				this.Pos_FirstAmount.Deserialize(pNode[Key]);

				Key = "Spacing_Amounts";
				this.Spacing_Amounts.Deserialize(pNode[Key]);

				Key = "Pos_Background";
				this.Pos_Background.Deserialize(pNode[Key]);

				Key = "Pos_Background_Price";
				this.Pos_Background_Price.Deserialize(pNode[Key]);

				Key = "Pos_Currency_Icon";
				this.Pos_Currency_Icon.Deserialize(pNode[Key]);

				Key = "Background_Size";
				this.Background_Size.Deserialize(pNode[Key]);

				Key = "Background_Price_Size";
				this.Background_Price_Size.Deserialize(pNode[Key]);

				Key = "Pos_AmountImage";
				this.Pos_AmountImage.Deserialize(pNode[Key]);

				Key = "Pos_Icon_Rays";
				this.Pos_Icon_Rays.Deserialize(pNode[Key]);


				//--------------------------------------
				// Parse the RALREVANText.JSON_TextConfigs

				Key = "TextConfig_Title";
				// The text configs were created at the top of this method for the same reason.
				this.TextConfig_Title.Deserialize(pNode[Key]);
				
				Key = "TextConfig_Amount";
				this.TextConfig_Amount.Deserialize(pNode[Key]);
				
				Key = "TextConfig_Amount_Price";
				this.TextConfig_Amount_Price.Deserialize(pNode[Key]);

			}

		} // end class JSON_Config




		//--------------------------------------------

		// Score Order: > Text Outline > Currency Icon > Text Background > Image > Rays > Background
		public enum LocalSpriteDepth {
			/// <summary>
			/// Each member's number is cast to float and used as a sprite's local depth:
			/// CurrencyIcon 2, TextBackground 3, Image 4, Rays 5, Background 6; the texts are
			/// created at 0. COUNT is 7 and LAST equals Background.
			/// </summary>
			Text = 0,
			Text_Outline,
			CurrencyIcon,
			TextBackground,
			Image,
			Rays,
			Background,
			//----------------
			COUNT,
			LAST = Background,
		}


		
		// Our internal data
		private int m_nIndex;

		// Member MTXProduct variable
		private RALREVAN.MTX.MTXProduct        m_pMTXProduct = null;


		// Root GameObject
		private GameObject                m_pGameObject_Root;

		// Basic Controls
		private Button   m_pButton_EntryBackground;
		private RALREVANText  m_pText_Title;
		private RALREVANText  m_pText_Amount;
		private tk2dSprite m_pSprite_AmountIcon;
		private tk2dSprite m_pSprite_AmountImage;

		// Price
		private RALREVANText  m_pText_Price;
		private tk2dSlicedSprite m_pSprite_PriceBackground;

		// Decorative Elements
		private tk2dSprite m_pSprite_Rays;

		// Call
		System.Action<int>     m_action_onClick_Entry;


		// Configuration Data
		private JSON_Config m_pConfigInfo;

		/// <summary> Gets the internally stored member MTXProduct variable. </summary>
		public RALREVAN.MTX.MTXProduct Product               { get { return m_pMTXProduct; } }


		
		/// <summary> Public constructor. </summary>
		public View_ResourceStoreEntry(
			JSON_Config              pConfigInfo,
			string                   strResourceCode,
			int                      iIndex,
			RALREVAN.MTX.MTXProduct       pProduct, int iQuantity,
			Transform                pParent, int iMinLocalDepth,
			System.Action<int>       ponClickFunction)
		{

			//--------------------------------------
			// Create the root GameObject first.
			m_pMTXProduct       = pProduct;

			// The root goes under the given parent at the requested depth, with its position set
			// to zero.
			m_pGameObject_Root  = MTLTK2D.Get.CreateEmptyGameObject("Resource Store Entry", pParent.gameObject);
			m_pGameObject_Root.transform.SetLocalDepth(iMinLocalDepth);
			m_pGameObject_Root.transform.SetPositionXY(Vector2.zero);

			// Other internal data
			m_pConfigInfo = pConfigInfo;
			m_nIndex      = iIndex;

			m_action_onClick_Entry = ponClickFunction;


			Vector2 vOffset = pConfigInfo.Spacing_Amounts.V2;

			// The column comes from the remainder and the row from the quotient. For example, with
			// 3 columns, index 5 gives X=2 and Y=1, so V is twice the x spacing and once the y
			// spacing.
			int X = m_nIndex % pConfigInfo.NumberOfColumns;
			int Y = m_nIndex / pConfigInfo.NumberOfColumns;
			Vector2 V = new Vector2( vOffset.x *  X, vOffset.y *  Y );


			//--------------------------------------
			// Create the text elements

			// Title
			m_pText_Title = 
				new RALREVANText(
					pConfigInfo.TextConfig_Title,
					0.0f,
					m_pGameObject_Root.transform,
					MTLTK2D.Get.CurrentRenderLayer,
					m_pMTXProduct.Title
				);

			// Amount
			m_pText_Amount = 
				new RALREVANText(
					pConfigInfo.TextConfig_Amount,
					0.0f,
					m_pGameObject_Root.transform,
					MTLTK2D.Get.CurrentRenderLayer,
					RALREVAN.Util.Text.ConvertToStringWithDecimalSeparators(iQuantity)
				);


			// Price
			m_pText_Price = 
				new RALREVANText(
					pConfigInfo.TextConfig_Amount_Price,
					0.0f,
					m_pGameObject_Root.transform,
					MTLTK2D.Get.CurrentRenderLayer,
					pProduct.FormattedPrice
				);

			//--------------------------------------
			// Create the Sprites


			// Price Background
			m_pSprite_PriceBackground = 
				TK2DFactory.Get.CreateSlicedSprite(
					null,
					pConfigInfo.Background_Price_Asset,
					null, 
					(float)LocalSpriteDepth.TextBackground,
					m_pGameObject_Root.transform
				);
			// Sized and anchored from the config, like the button below.
			m_pSprite_PriceBackground.SetDimensions(pConfigInfo.Background_Price_Size.V2);
			m_pSprite_PriceBackground.anchor = pConfigInfo.Background_Price_Anchor;


			//--------------------------------------
			// Create the Button

			// Main Entry button
			m_pButton_EntryBackground = 
				TK2DFactory.Get.CreateSlicedButton(
					null,
					pConfigInfo.Background_Asset, 
					pConfigInfo.Background_Asset,
					null,
					pConfigInfo.Background_Anchor,
					null, null,
					(float)LocalSpriteDepth.Background,
					null, null, null, null,
					this.OnClick, m_pGameObject_Root.transform
				);
			m_pButton_EntryBackground.SetDimensions(pConfigInfo.Background_Size.V2);

			// Ammount Icon
			m_pSprite_AmountIcon      = 
				TK2DFactory.Get.CreateSprite(
					null, 
					ResourceSpecManager.Get.GetAsset(strResourceCode, "Resource Store Icon"), 
					(float)LocalSpriteDepth.CurrencyIcon, 
					m_pGameObject_Root.transform
				);


			// Ammount Image
			m_pSprite_AmountImage      = 
				TK2DFactory.Get.CreateSprite(
					null, 
					pConfigInfo.Assets_AmountImagesByResource[strResourceCode][iIndex], 
					(float)LocalSpriteDepth.Image, 
					m_pGameObject_Root.transform
				);


			//--------------------------------------
			// Create the decorative elements

			// Rays
			m_pSprite_Rays             = 
				TK2DFactory.Get.CreateSprite(
					null,
					pConfigInfo.Icon_Rays_Asset,
					(float)LocalSpriteDepth.Rays,
					m_pGameObject_Root.transform
				);
			m_pSprite_Rays.SetColor(pConfigInfo.Color_Rays.ToColor());


			//--------------------------------------
			// Set the positions

			// Text configs
			m_pText_Title.SetPositionXY(pConfigInfo.TextConfig_Title.Pos.V2         + V);
			m_pText_Amount.SetPositionXY(pConfigInfo.TextConfig_Amount.Pos.V2       + V);
			m_pText_Price.SetPositionXY(pConfigInfo.TextConfig_Amount_Price.Pos.V2  + V);

			// Background elements
			m_pButton_EntryBackground.SetPositionXY( pConfigInfo.Pos_Background.V2 + V);
			m_pSprite_PriceBackground.SetPositionXY( pConfigInfo.Pos_Background_Price.V2 + V);

			// Icons
			m_pSprite_AmountIcon.SetPositionXY(      pConfigInfo.Pos_Currency_Icon.V2 + V);
			m_pSprite_AmountImage.SetPositionXY(     pConfigInfo.Pos_AmountImage.V2 + V);
			m_pSprite_Rays.SetPositionXY(            pConfigInfo.Pos_Icon_Rays.V2 + V);


			//--------------------------------------
			// Set the rotations
			m_pSprite_PriceBackground.Rotate_Degrees(pConfigInfo.Background_Price_Rotation);
			m_pText_Price.Rotate_Degrees(pConfigInfo.Text_Amount_Price_Rotation);



			//--------------------------------------
			// Set the parenting of the view elements
			GameObject root = new GameObject();

			root.transform.SetParent(m_pButton_EntryBackground.transform);
			// Placed at zero with zero local depth before any children join it.
			root.transform.SetPositionXY(Vector2.zero);
			root.transform.SetLocalDepth(0.0f);

			// Unity's SetParent keeps world position by default, so each element stays where it
			// was placed above while now following the button.
			m_pText_Title.transform.SetParent(root.transform);
			m_pText_Amount.transform.SetParent(root.transform);

			m_pSprite_AmountIcon.transform.SetParent(root.transform);
			m_pSprite_AmountImage.transform.SetParent(root.transform);

			m_pText_Price.transform.SetParent(root.transform);
			m_pSprite_PriceBackground.transform.SetParent(root.transform);
			m_pSprite_Rays.transform.SetParent(root.transform);
			// Registers the grouping node with the button's "Default" animation, which then
			// animates the content along with the button.
			m_pButton_EntryBackground.RegisterAnimation("Default", root.transform, false, false);
		}

		/// <summary>
		/// Moves only the button, using vOffset in place of the grid offset; the other elements
		/// follow because they are parented beneath it.
		/// </summary>
		public void SetAndOffsetPositions(Vector2 vOffset) {

			m_pButton_EntryBackground.SetPositionXY(m_pConfigInfo.Pos_Background.V2 + vOffset );

		}


		//--------------------------------------
		// Interface Override.

		public void Destroy() {

			// Destroy the Button and the things that are parented to it.
			MTLTK2D.SafeDestroy(ref m_pButton_EntryBackground);

			MTLTK2D.SafeDestroy(ref m_pSprite_AmountIcon);

			RALREVANEngine.SafeDestroy(ref m_pText_Title);
			RALREVANEngine.SafeDestroy(ref m_pText_Amount);
			RALREVANEngine.SafeDestroy(ref m_pText_Price);
			
			MTLTK2D.SafeDestroy(ref m_pSprite_PriceBackground);

			MTLTK2D.SafeDestroy(ref m_pSprite_AmountImage);

			// Cleanup the root game object
			MTLTK2D.SafeDestroy(ref m_pGameObject_Root);
		}

		//--------------------------------------
		// Private methods

		// Button Listeners

		private void OnClick(tk2dUIItem pItem) {

			// Disable collider so that accidental touches on other items in the list don't occur
			m_pButton_EntryBackground.DisableCollider();

			// The click work runs in a coroutine tracked by the resource store menu, not inside
			// the button callback.
			RALREVANEngine.Get.StartCoroutine(Menu_ResourceStore.Get.TrackCoroutine(Handle_Click()));

		}

		private IEnumerator Handle_Click() {

			// Waits frame by frame until the button's scale animation ends, so the callback runs
			// after the press animation has played.
			while(m_pButton_EntryBackground.IsAnimatingScale()) {
				yield return CoroutineCaches.EndOfFrame;
			}

			// Gives the owner this entry's index, not the product.
			m_action_onClick_Entry(m_nIndex);

			// Enable the button again.
			m_pButton_EntryBackground.EnableCollider();

		}


	} // end class View_ResourceStoreEntry

} // end namespace RALREVAN.TK2D
