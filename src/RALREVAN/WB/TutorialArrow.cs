/*
 * Shows a tutorial arrow sprite at a screen position picked by its location context, rotated to
 * the given direction, and pulses its alpha each frame until Destroy releases the sprite;
 * FulfillContext is kept for callers to read.
 */
namespace RALREVAN.WB
{
	using RALREVAN.TK2D;
	using UnityEngine;
	
	public class TutorialArrow : IDestroyable
	{
		public TutorialArrow( string strLocationContext, PointDirection ePointDirection, string strFulfillContext )
		{
			m_strLocationContext = strLocationContext;
			m_ePointDirection = ePointDirection;
			m_strFulfillContext = strFulfillContext;
			
			// Rotation in degrees with Up as 0: Down is 180, Left is -90 and Right is 90.
			float fDegrees = 0.0f;
			switch( m_ePointDirection )
			{
				case PointDirection.Up: fDegrees = 0.0f; break;
				case PointDirection.Down: fDegrees = 180.0f; break;
				case PointDirection.Left: fDegrees = -90; break;
				case PointDirection.Right: fDegrees = 90; break;
			}
			
			m_pSprite_Arrow = TK2DFactory.Get.CreateSprite( null, JSONData.Get.AssetMap_WB.Tutorial.Arrow, (float)SpriteDepths.Get.TutorialArrow, MTLTK2D.Get.ParentObject.transform );
			m_pSprite_Arrow.SetPositionXY( JSONData.Get.ScreenPositions_WB.Tutorial.Arrow_LocationContexts[ m_strLocationContext.ToString() ].ArrowLocation.V2 );
			m_pSprite_Arrow.SetRotation_Degrees( fDegrees );
		}

		#region Acccessors
		public string FulfillContext{ get{ return m_strFulfillContext; } }
		#endregion

		#region IDestroyable
		public void Destroy()
		{
			MTLTK2D.SafeDestroy( ref m_pSprite_Arrow );
		}
		#endregion
		
		public void Update( float fDeltaTime )
		{
			// Alpha is sin(time × 10) × 0.5 + 0.5, cycling between 0 and 1 about every 0.63 s (2π
			// / 10); it is driven by Time.time, so all arrows pulse in step.
			m_pSprite_Arrow.SetAlpha( ( UnityEngine.Mathf.Sin( UnityEngine.Time.time * 10.0f ) * 0.5f + 0.5f ) );
		}
		
		private tk2dSprite m_pSprite_Arrow;
		
		private string m_strLocationContext;
		private string m_strFulfillContext;
		
		private PointDirection m_ePointDirection;
		public enum PointDirection
		{
			Up,
			Down,
			Left,
			Right
		}
	}
	
}
