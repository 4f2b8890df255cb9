/*
 * Game-side dice manager: each new instance becomes the one Get returns, saves request the Game
 * save context, and the base class's serialized bytes live in that context's DiceManagerData
 * field.
 */
using Dalvatia;
using Google.Protobuf;

namespace Game
{
	public class DiceManager : Dalvatia.DiceManager
	{
		private static DiceManager s_instance;

		public DiceManager()
		{
			s_instance = this;
		}
		
		static DiceManager()
		{
		}
		
		public static new DiceManager Get
		{
			get { return s_instance; }
		}
		
		~DiceManager()
		{
			// Clear only if no newer instance has replaced this one.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		// save method
		protected override void RequestSave()
		{
			GameSaver.Get.RequestSave((int)SaveGameContext.Game);
		}
		
		protected override ByteString ReadDataFromContext(IMessage pMessage)
		{
			return (pMessage as GameContextData).DiceManagerData;
		}

		protected override void WriteDataToContext(IMessage pMessage, ByteString pBytes)
		{
			(pMessage as GameContextData).DiceManagerData = pBytes;
		}		
	}
}
