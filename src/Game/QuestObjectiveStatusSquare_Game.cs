/*
 * Game-side subclass of the quest objective status square that passes every constructor argument
 * to the base and adds no behavior of its own.
 */
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB2D;
using RALREVAN.WB;
using Ralrevan.Gameserver.Worldbuilder.Proto;

namespace Game
{
public class QuestObjectiveStatusSquare_Game : QuestObjectiveStatusSquare
{
	public QuestObjectiveStatusSquare_Game(Transform pParentTransform, System.Action<int> onClick, int iObjectiveIndex, int iLocalDepth)
		: base(pParentTransform, onClick, iObjectiveIndex, iLocalDepth)
	{
	}
}
}
