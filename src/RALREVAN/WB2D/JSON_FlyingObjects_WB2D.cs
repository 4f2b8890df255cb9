/*
 * Loads an array of flying object specs from JSON and serves them either by position or by
 * UniqueID. Deserialize fills the array and an ID dictionary in one pass, so both lookups only
 * work after it has run.
 */
using UnityEngine;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.Util;
using SimpleJSON;

namespace RALREVAN.WB2D {
	public class JSON_FlyingObjects_WB2D : JSON_BaseSimple {

		public FlyingObjectSpec[] FlyingObjectSpecs;

		/// <summary>
		/// Filled alongside FlyingObjectSpecs in Deserialize; Dictionary.Add throws if two specs
		/// share a UniqueID.
		/// </summary>
		private Dictionary<string, FlyingObjectSpec> m_dct_strID_to_pSpec = new Dictionary<string, FlyingObjectSpec>();

		//********************************************************
		public override void Deserialize(JSONNode pNode) {

			var array_FlyingObjectSpecs = pNode["FlyingObjectSpecs"].AsArray;

			FlyingObjectSpecs = new FlyingObjectSpec[array_FlyingObjectSpecs.Count];
			for (int i = 0; i < array_FlyingObjectSpecs.Count; i++) {

				FlyingObjectSpecs[i] = new FlyingObjectSpec();
				// The spec has to be deserialized before its UniqueID is read on the next line.
				FlyingObjectSpecs[i].Deserialize(array_FlyingObjectSpecs[i]);

				m_dct_strID_to_pSpec.Add(FlyingObjectSpecs[i].UniqueID, FlyingObjectSpecs[i]);
			}
		}

		//********************************************************
		public int GetNumSpecs() {
			return FlyingObjectSpecs.Length;
		}

		//********************************************************
		public FlyingObjectSpec GetSpec(int iIndex) {
			
			// Indexes the array directly, so an index outside 0 to GetNumSpecs() - 1 throws.
			return FlyingObjectSpecs[iIndex];
		}

		//********************************************************
		public FlyingObjectSpec GetSpec(string strID) {

			return m_dct_strID_to_pSpec.TryGetValueOrReturnDefault(strID);
		}
	}
}
