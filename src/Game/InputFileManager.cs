/*
 * Game-level subclass of the input file manager that only adds a static Get accessor for the most
 * recently constructed instance.
 */
using UnityEngine;

namespace Game
{
	public class InputFileManager : RALREVAN.InputFileManager
	{
		private static InputFileManager s_instance;

		public InputFileManager()
		{
			s_instance = this;
		}

		public static InputFileManager Get
		{
			get
			{
				return s_instance;
			}
		}

		~InputFileManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
	}
}
