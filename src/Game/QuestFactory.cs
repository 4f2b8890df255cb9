/*
 * Supplies game-specific quest objects to the RALREVAN.WB quest system by overriding its factory
 * methods, each passing its arguments to a matching _Game subclass. The most recently constructed
 * factory is reachable through a static accessor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.WB;
using TMPro;

namespace Game
{
	public class QuestFactory : RALREVAN.WB.QuestFactory
	{
		/// <summary>
		/// Each constructor call overwrites this, so Get returns the newest factory, or null before
		/// any is built.
		/// </summary>
		private static QuestFactory s_instance = null;

		public QuestFactory() { s_instance = this; }
		/// <summary>
		/// The finalizer clears the shared reference only if no newer instance replaced it.
		/// </summary>
		~QuestFactory() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

		/// <summary>
		/// The new modifier hides the base Get, so code holding the base type reaches the base
		/// member instead.
		/// </summary>
		public static new QuestFactory Get { get { return s_instance; } }

		public override QuestLineSpec CreateQuestLineSpec(Dictionary<string, string> properties)
		{
			return new QuestLineSpec_Game(properties);
		}
		public override QuestSpec CreateQuestSpec(Dictionary<string, string> properties)
		{
			return new QuestSpec_Game(properties);
		}
		public override QuestObjectiveSpec CreateQuestObjectiveSpec(Dictionary<string, string> properties)
		{
			return new QuestObjectiveSpec_Game(properties);
		}
		public override QuestObjectiveStatusSquare CreateQuestObjectiveStatusSquare(Transform pParentTransform, Action<int> onClick, int iObjectiveIndex, int iLocalDepth)
		{
			return new QuestObjectiveStatusSquare_Game(pParentTransform, onClick, iObjectiveIndex, iLocalDepth);
		}
	}
}
