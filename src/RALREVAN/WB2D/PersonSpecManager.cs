/*
 * Extends person spec loading by deriving the name of a Spine asset set after the base
 * initialization completes.
 */
using System.Collections;
using System.Collections.Generic;


namespace RALREVAN.WB2D
{
	public class PersonSpecManager : RALREVAN.WB.PersonSpecManager
	{
		private static PersonSpecManager	s_instance;
		private string						m_strSpineSet;


		public PersonSpecManager()
		{
			s_instance = this;
		}
		public static new PersonSpecManager		Get				{ get { return s_instance; } }
		~PersonSpecManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}


		public string			SpineSet			{ get { return m_strSpineSet; } }


		#region Initialize/Terminate

		public override IEnumerator	Initialize( Dictionary< string, List< Dictionary< string, string > > > dct_lst_Persons, RunLoop pSceneStartupThread )
		{
			yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( base.Initialize( dct_lst_Persons, pSceneStartupThread ), string.Empty ) );
			// The x of the people magnification is truncated to an int, so 2.0 gives "2x";
			// SpineSet stays null until this line runs.
			m_strSpineSet = ((int)JSONData.Get.Tuning_WB2D.SpineMagnifications.People.V2.x).ToString() + "x";
		}

		#endregion
	}
}
