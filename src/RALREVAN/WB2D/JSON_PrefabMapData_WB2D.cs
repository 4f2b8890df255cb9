/*
 * Holds a list of map entries, each with a file name, material and texture path, plus two
 * resolution integers; the constructor starts the list empty.
 */
using UnityEngine;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.Util;
using SimpleJSON;

namespace RALREVAN.WB2D {
	public class JSON_PrefabMapData_WB2D : JSON_Base {

		public List<MapInfo> MapInformation;
		public int OriginalResolutionX;
		public int OriginalResolutionY;

		public JSON_PrefabMapData_WB2D () {
			MapInformation = new List<MapInfo>();
		}

		public class @MapInfo : JSON_Base {
			public string FileName;
			public string Material;
			public string TexturePath;
		}


	}


}
