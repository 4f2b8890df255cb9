/*
 * Loads car specs from the "Default" group of parsed data, one CarSpec per row. Each spec goes
 * into a list for lookup by index or random choice and into a dictionary keyed by UniqueCarID.
 * Both lookups return null on a miss. Null input, or input with no "Default" group, leaves both
 * stores empty.
 */
using System.Collections.Generic;

namespace RALREVAN.WB {
public class CarSpecManager : GameComponent {
	#region Members
	private static CarSpecManager s_instance;
	public static CarSpecManager Get {
		get {
			return s_instance;
		}
	}

	private List<CarSpec> m_lst_CarSpecs = new List<CarSpec>();

	private Dictionary<string, CarSpec> m_dct_CarSpecs = new Dictionary<string, CarSpec>();
	#endregion

	public CarSpecManager() {
		s_instance = this;
	}

	~CarSpecManager() {
		if (ReferenceEquals(s_instance, this)) s_instance = null;
	}

	public void Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_Cars){
		if (dct_lst_Cars == null) {
			return;
		}

		if (dct_lst_Cars.ContainsKey("Default")) {
			foreach (Dictionary<string, string> lst_Value in dct_lst_Cars["Default"]) {
				CarSpec objectSpec = new CarSpec(lst_Value);
				m_lst_CarSpecs.Add(objectSpec);
				// Dictionary.Add throws on a repeated UniqueCarID, including when Initialize runs
				// twice.
				m_dct_CarSpecs.Add(objectSpec.UniqueCarID, objectSpec);
			}
		}
	}

	public int GetNumCarSpecs() {
		return m_lst_CarSpecs.Count;
	}

	public CarSpec GetCarSpec(string strUniqueCarID) {
		if (m_dct_CarSpecs.TryGetValue(strUniqueCarID, out CarSpec pCarSpec)) {
			return pCarSpec;
		}

		return null;
	}

	public CarSpec GetCarSpec(int iIndex) {
		if (0 <= iIndex && iIndex < m_lst_CarSpecs.Count) {
			return m_lst_CarSpecs[iIndex];
		}

		return null;
	}
}
}
