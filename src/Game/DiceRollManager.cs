/*
 * Game-side dice roll manager: each new instance becomes the one Get returns, HUD visibility comes
 * from the tutorial manager, new rolls add a "Rolled" action event, and saved bytes live in the
 * Game context's DiceRollManagerData field.
 */
using System;
using Dalvatia;
using Google.Protobuf;

namespace Game
{
	public class DiceRollManager : Dalvatia.DiceRollManager
	{
		private static DiceRollManager s_instance;

		public DiceRollManager()
		{
			s_instance = this;
		}
		
		static DiceRollManager()
		{
		}
		
		public static new DiceRollManager Get
		{
			get { return s_instance; }
		}
		
		~DiceRollManager()
		{
			// Leave the reference alone if a newer instance has replaced this one.
			if (ReferenceEquals(s_instance, this))
			{
				s_instance = null;
			}
		}

		public override bool ShouldShowHUDDisplay()
		{
			return TutorialManager.Get.ShouldDisplayRollHUD();
		}
		
		public override void Notify_DiceRolled(bool bRerollingRestoredRoll)
		{
			// Re-rolling a restored roll skips both the "Rolled" event and the base notification.
			if(!bRerollingRestoredRoll)
			{
				EventHandler.Get.Notify_ActionOccurred("Rolled", 1L, false, false);
				base.Notify_DiceRolled(bRerollingRestoredRoll);
			}
		}

		// save method
		protected override void RequestSave()
		{
			GameSaver.Get.RequestSave((int)SaveGameContext.Game);
		}
		
		protected override ByteString ReadDataFromContext(IMessage pMessage)
		{
			return (pMessage as GameContextData).DiceRollManagerData;
		}

		protected override void WriteDataToContext(IMessage pMessage, ByteString pBytes)
		{
			(pMessage as GameContextData).DiceRollManagerData = pBytes;
		}		
	}
}
