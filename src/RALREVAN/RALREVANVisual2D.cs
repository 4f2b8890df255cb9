/*
 * Abstract base for a 2D visual that wraps a Unity Transform, keeping a show flag, a flip flag and
 * a lazily created list of child visuals. Subclasses supply the transform, the scale and the
 * destroyed state. The base routes position, rotation, depth and layer calls to that transform,
 * and once WasDestroyed reports true it skips them or returns zero. Color, alpha, time scale and
 * the animation-done check recurse through the children, and Destroy hands the child list to the
 * engine's destroy helper.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RALREVAN
{
	public abstract class RALREVANVisual2D : IDestroyable
	{
		public abstract void SetScaleXY( Vector2 vScale );
		public abstract Vector2 GetScaleXY();

		public abstract Transform GetTransform();

		public abstract bool WasDestroyed();

		/// <summary>
		/// Starts true, so a new visual counts as showing before any SetShow call.
		/// </summary>
		private bool											m_bShowing = true;
		private bool											m_bFlipped;

		/// <summary>
		/// Null until the first AddChild, so ChildVisuals may return null.
		/// </summary>
		private List<RALREVANVisual2D>								m_lst_pChildVisuals;

	#region public
		public bool												Flipped							{ get { return m_bFlipped; } }
		public bool												Showing							{ get { return m_bShowing; } }

		public List<RALREVANVisual2D>								ChildVisuals					{ get { return m_lst_pChildVisuals; } }


		public virtual void Destroy()
		{
			RALREVANEngine.SafeDestroyAndClear( m_lst_pChildVisuals );
		}

		/// <summary>
		/// Reparents the child's transform under this one before recording it. There is no
		/// duplicate check, so adding the same child twice lists it twice and it then receives each
		/// recursive call twice.
		/// </summary>
		public void AddChild( RALREVANVisual2D pChildVisual )
		{
			if( m_lst_pChildVisuals == null )
			{
				m_lst_pChildVisuals = new List<RALREVANVisual2D>();
			}

			pChildVisual.GetTransform().SetParent( GetTransform() );

			m_lst_pChildVisuals.Add( pChildVisual );
		}

		/// <summary>
		/// The base only records the flag and changes nothing on the transform.
		/// </summary>
		public virtual void SetFlip( bool bFlipped )
		{
			m_bFlipped = bFlipped;
		}

		/// <summary>
		/// Returns whether the state was applied. With showing true, SetShow(true) returns false,
		/// while SetShow(true, true) or SetShow(false) returns true.
		/// </summary>
		public virtual bool SetShow( bool bShow, bool bForce=false )
		{
			if( m_bShowing == bShow && (bForce == false) )
			{
				return false;
			}

			m_bShowing = bShow;

			return true;
		}

		public void SetPositionXY( Vector2 vPos )
		{
			if( WasDestroyed() )
			{
				return;
			}

			GetTransform().SetPositionXY( vPos );
		}

		public Vector2 GetPositionXY()
		{
			if( WasDestroyed() )
			{
				return Vector2.zero;
			}

			return GetTransform().GetLocalPositionXY();
		}

		public void SetRotation( float fDegrees )
		{
			if( WasDestroyed() )
			{
				return;
			}

			GetTransform().SetRotation_Degrees( fDegrees );
		}

		public void SetScaleXY( float fScale )
		{
			SetScaleXY( new Vector2( fScale, fScale ) );
		}

		public void SetScaleXY( float fScaleX, float fScaleY )
		{
			SetScaleXY( new Vector2( fScaleX, fScaleY ) );
		}

		public virtual void SetColor( Color color )
		{
			if( m_lst_pChildVisuals != null )
			{
				foreach( RALREVANVisual2D pChild in m_lst_pChildVisuals )
				{
					pChild.SetColor( color );
				}
			}
		}

		public virtual void SetAlpha( float fAlpha )
		{
			if( m_lst_pChildVisuals != null )
			{
				foreach( RALREVANVisual2D pChild in m_lst_pChildVisuals )
				{
					pChild.SetAlpha( fAlpha );
				}
			}
		}

		public void SetGlobalDepth( float fGlobalDepth )
		{
			if( WasDestroyed() )
			{
				return;
			}

			GetTransform().SetGlobalDepth( fGlobalDepth );
		}

		public float GetGlobalDepth()
		{
			if( WasDestroyed() )
			{
				return 0f;
			}

			return GetTransform().GetGlobalDepth();
		}

		public void SetLocalDepth( float fLocalDepth )
		{
			if( WasDestroyed() )
			{
				return;
			}

			GetTransform().SetLocalDepth( fLocalDepth );
		}

		public float GetLocalDepth()
		{
			if( WasDestroyed() )
			{
				return 0f;
			}

			return GetTransform().GetLocalDepth();
		}

		public void SetRenderLayer( int iLayer )
		{
			if( WasDestroyed() )
			{
				return;
			}

			// Sets only this game object's layer; its children keep their own layers.
			GetTransform().gameObject.layer = iLayer;
		}

		/// <summary>
		/// Returns true when there are no children, and stops at the first child still playing.
		/// </summary>
		public virtual bool AreAllAnimationsDonePlaying()
		{
			if( m_lst_pChildVisuals != null )
			{
				foreach( RALREVANVisual2D pChild in m_lst_pChildVisuals )
				{
					if( pChild.AreAllAnimationsDonePlaying() == false )
					{
						return false;
					}
				}
			}

			return true;
		}

		public virtual void SetTimeScale( float fTimeScale )
		{
			if( m_lst_pChildVisuals != null )
			{
				foreach( RALREVANVisual2D pChild in m_lst_pChildVisuals )
				{
					pChild.SetTimeScale( fTimeScale );
				}
			}
		}
		#endregion//public
	}
}
