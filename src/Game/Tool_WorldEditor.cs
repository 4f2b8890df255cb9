using UnityEngine;
using RALREVAN.WB2D;

namespace Game
{
	/// <summary>
	/// Exposes the engine's world editor tool under the Game namespace unchanged.
	/// </summary>
	public class Tool_WorldEditor : RALREVAN.WB2D.Tool_WorldEditor
	{
	}
}
