namespace RALREVAN
{
	/// <summary>
	/// The component that stands for the data files whose versions can change after release; the
	/// base registrar creates it with the others.
	/// </summary>
	public class VersionableFileManager : GameComponent
	{
		private static VersionableFileManager s_instance;

		public VersionableFileManager()
		{
			s_instance = this;
		}

		~VersionableFileManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public static VersionableFileManager Get
		{
			get { return s_instance; }
		}
	}
}
