/*
 * Builds a floating text label from a named context configuration. The constructor looks up that
 * context's config, creates an empty holder object at a given depth and places it at the
 * configured text position. SetText then creates or updates the text mesh, an optional icon and an
 * optional sliced-button background under the holder, and refits the background on every non-empty
 * call. Placement depends on whether a world parent is set: without one, positions are shifted by
 * an anchor-scaled full-screen size. Alpha, scale and teardown are applied to all child pieces
 * together.
 */
using System.Collections.Generic;
using System;
using RALREVAN.Util;
using UnityEngine;

namespace RALREVAN.TK2D
{
    public class FloatingText : IDestroyable
    {
        /// <summary>
        /// Holder for the text, background and icon, which are all created under its transform, so
        /// moving, scaling or depth-setting it carries them along.
        /// </summary>
        GameObject m_pParentObject;

        /// <summary>
        /// Null until SetText receives a non-empty string, and destroyed again whenever SetText
        /// receives an empty one.
        /// </summary>
        RALREVANText m_pText;
        /// <summary>
        /// Created once by the first CreateBackground call that finds a background asset in the
        /// config, then reused and only resized on later calls.
        /// </summary>
        Button m_pBackground;

        /// <summary>
        /// Key into the floating-text context map, read again by SetPositionXY and
        /// CreateBackground, so it has to stay a valid key for as long as this object is used.
        /// </summary>
        string m_strContext;

        //I was having issues with children being parented to me getting Destroyed even
        //after I removed them from my children list, so I had to make this NOT a child GameObject.
        GameObject m_pWorldParent;

        /// <summary>
        /// Null until a config lists additional backgrounds; after that it is emptied and refilled
        /// on every CreateBackground call.
        /// </summary>
        List<tk2dSlicedSprite> m_lst_pAdditionalBackgrounds;

        //I need to store the initial position since the source may be moving, so this -- when
        //set -- will tell me the desired "source" element's position I need to place above.
        Vector2 m_vInitialStartPos;

        /// <summary>
        /// Made at most once, in CreateText, and only when both a resource code and a config
        /// context are present.
        /// </summary>
        tk2dSprite m_pSprite_OptionalIcon;

        string m_strResourceCode;

        /// <summary>
        /// Cached at construction and used by CreateText, and for some of the fields read in
        /// CreateBackground.
        /// </summary>
        JSON_AssetMap_TK2D.JSON_FloatingTextConfig m_pConfig;

        /// <summary>
        /// strContext has to name an entry in the context map, because the config lookup runs
        /// before anything else is created. A null pWorldParent puts the label in screen mode for
        /// SetPositionXY and IsInWorld.
        /// </summary>
        public FloatingText( string strContext, int iMin_Depth, GameObject pWorldParent = null, string strResourceCode = null )
        {
            m_strContext = strContext;
            m_pWorldParent = pWorldParent;
            m_strResourceCode = strResourceCode;

            m_pConfig = JSONData.Get.AssetMap_TK2D.Contexts_FloatingText[ strContext ];

            m_pParentObject = MTLTK2D.Get.CreateEmptyGameObject( "FloatingText", m_pWorldParent );
            m_pParentObject.transform.SetGlobalDepth( iMin_Depth );

            // Runs after m_pWorldParent is assigned, so the screen-anchor offset is applied only
            // when no world parent was given.
            SetPositionXY( m_pConfig.TextConfig.Pos.V2 );
        }


        /// <summary>
        /// Stays at the zero vector until SetInitialPosition is called.
        /// </summary>
        public Vector2 InitialPosition { get { return m_vInitialStartPos; } }
        public JSON_AssetMap_TK2D.JSON_FloatingTextConfig FloatingTextConfig { get { return m_pConfig; } }


        /// <summary>
        /// A non-null parent re-parents the holder. A null parent only clears the stored reference,
        /// which switches SetPositionXY and IsInWorld to screen mode but leaves the holder under
        /// its current transform parent.
        /// </summary>
        public void SetParent( GameObject pParent )
        {
            m_pWorldParent = pParent;

            if ( m_pWorldParent != null )
                m_pParentObject.transform.SetParent( m_pWorldParent.transform );
        }

        public void SetInitialPosition( Vector2 vPos )
        {
            m_vInitialStartPos = vPos;
        }

        /// <summary>
        /// A null or empty string destroys only the text mesh; the background and icon stay. Touch
        /// callbacks are bound only when the background is first created, so callbacks passed on
        /// later calls are ignored.
        /// </summary>
        public void SetText( string strText, Action<tk2dUIItem> func_OnDown = null, Action<tk2dUIItem> func_OnMove = null, Action<tk2dUIItem> func_OnOver = null, Action<tk2dUIItem> func_OnUp = null, Action<tk2dUIItem> func_OnClick = null )
        {
            if ( string.IsNullOrEmpty( strText ) == true )
                RALREVANEngine.SafeDestroy( ref m_pText );
            else
            {
                if ( m_pText == null )
                    CreateText( strText );
                else
                    m_pText.SetText( strText );

                // Runs on every non-empty update so the background size tracks the size of the new
                // text.
                CreateBackground( func_OnDown, func_OnMove, func_OnOver, func_OnUp, func_OnClick );
            }
        }

        /// <summary>
        /// In screen mode, the full-screen size multiplied by the context's anchor vector is added
        /// to vPos. For example, if the screen is 1024x768 and the anchor gives (0.5, 0.5), then
        /// (10, 20) becomes (522, 404). With a world parent, vPos is used as given.
        /// </summary>
        public void SetPositionXY( Vector2 vPos )
        {
            if ( m_pWorldParent == null )
            {
                Vector2 vScreenWidth_Height = JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen.V2;
                m_pParentObject.transform.SetPositionXY( vPos + vScreenWidth_Height.GetProduct( Utility.GetVectorFromTextAnchor( JSONData.Get.AssetMap_TK2D.Contexts_FloatingText[ m_strContext ].TextConfig.AnchorWithinParent ) ) );
            }
            else
                m_pParentObject.transform.SetPositionXY( vPos );
        }

        /// <summary>
        /// Uniform in x and y, and the children scale with the holder.
        /// </summary>
        public void SetScale( float fScale )
        {
            m_pParentObject.transform.SetScaleXY( fScale, fScale );
        }

        public void Update( float fDeltaTime )
        {
        
        }

        /// <summary>
        /// The background list, button and text are each released through their own SafeDestroy
        /// helpers, which take the fields by ref, before the holder is destroyed.
        /// </summary>
        public virtual void Destroy()
        {   
            MTLTK2D.SafeDestroyAndClear( m_lst_pAdditionalBackgrounds );

            MTLTK2D.SafeDestroy( ref m_pBackground );
            RALREVANEngine.SafeDestroy( ref m_pText );
            
            //Should also Destroy m_pSprite_OptionalIcon since it is a Child of this, and needs removing.
            MTLTK2D.SafeDestroy( ref m_pParentObject );    //Should Destroy our background and text as well since they are children of us.
            MTLTK2D.SafeDestroy( ref m_pSprite_OptionalIcon );
        }

        /// <summary>
        /// Each piece is null-checked, so this can be called before SetText, after an empty
        /// SetText, or when the config has no background.
        /// </summary>
        public void SetAlpha( float fAlpha )
        {
            if ( m_pText != null )
                m_pText.SetAlpha( fAlpha );
            
            if ( m_pBackground != null )
                m_pBackground.SetAlpha( fAlpha );

            if ( m_pSprite_OptionalIcon != null )
                m_pSprite_OptionalIcon.SetAlpha( fAlpha );

            if ( m_lst_pAdditionalBackgrounds != null )
            {
                for ( int iIndex = 0; iIndex < m_lst_pAdditionalBackgrounds.Count; iIndex++ )
                    m_lst_pAdditionalBackgrounds[ iIndex ].SetAlpha( fAlpha );
            }
        }

        public RALREVANText GetTextMesh()
        {
            return m_pText;
        }

        public bool IsInWorld()
        {
            return m_pWorldParent != null;
        }

        /// <summary>
        /// Relies on the background already existing, which needs a non-empty SetText and a
        /// Background asset in the config.
        /// </summary>
        public void EnableBackgroundTouch()
        {
            m_pBackground.EnableCollider();
        }

        public void DisableBackgroundTouch()
        {
            m_pBackground.DisableCollider();
        }

        /// <summary>
        /// Values are Context 0, Text 1, Text_Outline 2 and Background 3. The Background value is
        /// cast to float and used as the background button's sprite depth.
        /// </summary>
        public enum LocalSpriteDepth : int
        {
            Context,
            Text,
            Text_Outline,
            Background,
            COUNT,
            LAST = Background
        }

        /// <summary>
        /// The config's render layer is pushed only when it is named and popped under the same
        /// condition, so the text and icon get that layer and the layer stack stays balanced.
        /// </summary>
        void CreateText( string strText )
        {
            string strRenderLayerForChildren = m_pConfig.RenderLayer;

            if ( string.IsNullOrEmpty( strRenderLayerForChildren ) == false )
                MTLTK2D.Get.PushRenderLayer( LayerMask.NameToLayer( strRenderLayerForChildren ) );

            m_pText = new RALREVANText( m_pConfig.TextConfig, 1f, m_pParentObject.transform, MTLTK2D.Get.CurrentRenderLayer, strText, false, null );
            // The text sits at the holder's origin, so the holder's position is the text's
            // position.
            m_pText.SetPositionXY( 0, 0 );

            // The null check on the icon keeps repeated CreateText calls from stacking icons, for
            // example when the text is destroyed and then recreated.
            if ( m_strResourceCode != null && m_pConfig.Context != null && m_pSprite_OptionalIcon == null )
            {
                m_pSprite_OptionalIcon = TK2DFactory.Get.CreateSprite( null, ResourceSpecManager.Get.GetAsset( m_strResourceCode, m_pConfig.Context ), 0f, m_pParentObject.transform );
                m_pSprite_OptionalIcon.SetPositionXY( m_pConfig.Pos_Context.V2 );

                if ( m_pConfig.Scale_Context != null )
                    m_pSprite_OptionalIcon.SetScaleXY( m_pConfig.Scale_Context.Float );
            }

            if ( string.IsNullOrEmpty( strRenderLayerForChildren ) == false )
                MTLTK2D.Get.PopRenderLayer();
        }

        void CreateBackground( Action<tk2dUIItem> func_OnDown, Action<tk2dUIItem> func_OnMove, Action<tk2dUIItem> func_OnOver, Action<tk2dUIItem> func_OnUp, Action<tk2dUIItem> func_OnClick )
        {
            // The config is fetched again by context key instead of from m_pConfig; both come from
            // the same map entry.
            JSON_AssetMap_TK2D.JSON_FloatingTextConfig pConfig = JSONData.Get.AssetMap_TK2D.Contexts_FloatingText[ m_strContext ];

            // With no background asset the method returns early, so any additional backgrounds are
            // neither rebuilt nor cleared.
            if ( string.IsNullOrEmpty( pConfig.Background ) == true )
                return;
            else
            {
                string strRenderLayerForChildren = pConfig.RenderLayer;

                if ( string.IsNullOrEmpty( strRenderLayerForChildren ) == false )
                    MTLTK2D.Get.PushRenderLayer( LayerMask.NameToLayer( strRenderLayerForChildren ) );

                // Only the first call creates the button and applies color, offset and callbacks;
                // later calls skip to sizing.
                if ( m_pBackground == null )
                {
                    m_pBackground = TK2DFactory.Get.CreateSlicedButton(  null, JSONData.Get.AssetMap_TK2D.Contexts_FloatingText[ m_strContext ].Background,
                                                                 JSONData.Get.AssetMap_TK2D.Contexts_FloatingText[ m_strContext ].Background,
                                                                 JSONData.Get.AssetMap_TK2D.Contexts_FloatingText[ m_strContext ].Borders_Background,
                                                                 tk2dBaseSprite.Anchor.MiddleCenter,
                                                                 null, null, 
                                                                 (float)LocalSpriteDepth.Background,
                                                                 func_OnDown, func_OnMove, func_OnOver, func_OnUp, func_OnClick,
                                                                 m_pParentObject.transform );

                    if ( pConfig.Color_Background != null )
                        m_pBackground.SetColor( pConfig.Color_Background.ToColor() );

                    if ( m_pConfig.Offset_Background != null )
                        m_pBackground.SetPositionXY( m_pConfig.Offset_Background.V2 );
                    else
                        m_pBackground.SetPositionXY( 0f, 0f );

                    //If Background is created and NO touch functions are passed in, we will disable the collider since we now only recreate it if it doesn't exist.
                    if ( func_OnDown == null && func_OnMove == null && func_OnOver == null && func_OnUp == null && func_OnClick == null )
                    {
                        m_pBackground.DisableCollider();
                    }
                }

                // Priority is FixedSize, then text size plus ExtraSize, then ExtraSize alone. For
                // example, text of 120x30 with ExtraSize 20x10 gives a 140x40 background.
                if ( pConfig.FixedSize != null )  //Both dimensions need to be specified if FixedSize is populated, so it always uses this for sizing.
                    m_pBackground.SetDimensions( pConfig.FixedSize.V2 );
                else if ( m_pText != null )
                    m_pBackground.SetDimensions( m_pText.GetSize() + pConfig.ExtraSize.V2 );
                else
                    m_pBackground.SetDimensions( pConfig.ExtraSize.V2 );

                // Old extras are destroyed before the new ones are built, so repeated SetText
                // calls do not pile up sprites.
                MTLTK2D.SafeDestroyAndClear( m_lst_pAdditionalBackgrounds );

                //Create any additional backgrounds.
                if ( m_pConfig.AdditionalBackgrounds != null )
                {
                    if ( m_lst_pAdditionalBackgrounds == null )
                        m_lst_pAdditionalBackgrounds = new List<tk2dSlicedSprite>();

                    for ( int iIndex = 0; iIndex < m_pConfig.AdditionalBackgrounds.Count; iIndex++ )
                    {
                        //Create it and add it to the holder.
                        JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig pSpriteConfig = m_pConfig.AdditionalBackgrounds[ iIndex ];
                        // Each extra is parented to the background and given depth -0.1 times its
                        // position in the list plus one: the first gets -0.1, the second -0.2, and
                        // so on.
                        tk2dSlicedSprite pSlicedSprite = TK2DFactory.Get.CreateSlicedSprite( null, pSpriteConfig.Asset, pSpriteConfig.Borders, (float)( iIndex + 1 ) * -0.1f, m_pBackground.transform );

                        pSlicedSprite.SetDimensions( pSpriteConfig.Size.V2 );
                        pSlicedSprite.anchor = pSpriteConfig.Anchor;

                        if ( pSpriteConfig.Pos != null )
                            pSlicedSprite.SetPositionXY( pSpriteConfig.Pos.V2 );

                        if ( pSpriteConfig.Color != null )
                            pSlicedSprite.SetColor( pSpriteConfig.Color.ToColor() );

                        // Applied after Color, so a ColorKey overrides Color when both are set.
                        if ( string.IsNullOrEmpty( pSpriteConfig.ColorKey ) == false )
                            pSlicedSprite.SetColor( pSpriteConfig.ColorKey.ColorizeKey() );

                        m_lst_pAdditionalBackgrounds.Add( pSlicedSprite );
                    }                    
                }


                // Matches the conditional push above, so the render-layer stack is left as it was
                // found.
                if ( string.IsNullOrEmpty( strRenderLayerForChildren ) == false )
                    MTLTK2D.Get.PopRenderLayer();
            }
        }
    }
}
