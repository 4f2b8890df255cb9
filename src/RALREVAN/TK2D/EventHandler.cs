using UnityEngine;
using RALREVAN;
using RALREVAN.Util;

namespace RALREVAN.TK2D
{
	/// <summary>
	/// Game-specific hooks for doober events, layered on the base event handler. Get returns the
	/// most recently constructed instance.
	/// </summary>
	public class EventHandler : RALREVAN.EventHandler
	{
		#region CONSTRUCTORS
		public EventHandler() : base() { s_instance = this; }
		static EventHandler() { }
		~EventHandler() { if ( object.ReferenceEquals( s_instance, this ) ) s_instance = null; }
		#endregion

		#region STATIC
		static EventHandler s_instance;
		public static EventHandler Get { get { return s_instance; } }
		#endregion

		#region FIELDS
		#endregion

		#region NESTED CLASSES
		#endregion

		#region INIT
		#endregion

		#region FILES
		#endregion

		#region MANIPULATORS
		// DooberTransactions
		/// <summary>
		/// Override this method for custom functionality when a doober has been created in a DooberTransaction.
		/// </summary>
		public virtual void Notify_DooberCreated( ResourceDoober pDoober )
		{
		}
		/// <summary>
		/// Override this method for custom functionality when a doober has been settled and starting to move in a DooberTransaction.
		/// </summary>
		public virtual void Notify_DooberStartedMoving_PostSettle( ResourceDoober pDoober )
		{
		}
		/// <summary>
		/// Override this method for custom functionality when a doober dies in a DooberTransaction.
		/// </summary>
		public virtual void Notify_DooberDestroyed( ResourceDoober pDoober )
		{
		}
		#endregion
	}
}
