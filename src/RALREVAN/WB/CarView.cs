/*
 * Abstract car view: subclasses supply placement, facing, show and hide coroutines, alpha,
 * per-frame updates and turn signals, and may override the empty optional hooks.
 */
namespace RALREVAN.WB
{
	using System.Collections;
	using UnityEngine;

	public abstract class CarView : IDestroyable
	{
		public void Destroy()
		{
			// IDestroyable.Destroy only forwards here, so teardown lives in each subclass's
			// DestroyImpl.
			this.DestroyImpl();
		}
		
		public abstract void SetGridLocation(Vector2 vGridLocation);
		public abstract void SetFacingDirection(Vector2 vDirection);
		public abstract IEnumerator Hide();
		public abstract IEnumerator Show();
		public abstract void SetAlpha(float fAlpha);
		public abstract void DestroyImpl();
		public abstract void UpdateUsingSpeedRatio(float fDeltaTime, float fRatio);
		public abstract void EnableTurnSignal(bool bLeftTurn);

		#region Optional Methods
		public virtual void Handle_CarSpawn(){}
		public virtual void Handle_CarPutAway(){}
		public virtual void ActivateSpecialBounce(){}
		public virtual void DeactivateSpecialBounce(){}
		public virtual void ActivateGlow(){}
		public virtual void DeactivateGlow(){}
		#endregion
	}
}
