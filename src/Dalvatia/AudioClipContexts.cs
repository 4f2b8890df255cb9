/*
 * Exposes the board game's sound cues as abstract integer properties and keeps one static instance
 * reachable through Get. Every construction overwrites that instance, so the most recently built
 * subclass wins. The finalizer clears it only while it still points to the object being finalized.
 */
using RALREVAN;

namespace Dalvatia
{
	/// <summary>
	/// The board game's sound cues; a subclass supplies their numbers and becomes Get when
	/// constructed.
	/// </summary>
	public abstract class AudioClipContexts : GameComponent
	{
		private static AudioClipContexts s_instance;

		public AudioClipContexts()
		{
			s_instance = this;
		}

		~AudioClipContexts()
		{
			// The reference check keeps a newer instance registered when an older one is finalized
			// after it.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public static AudioClipContexts Get
		{
			get { return s_instance; }
		}

		public abstract int GeneralReward { get; }
		public abstract int ShowTileTrack { get; }
		public abstract int HideTileTrack { get; }
		public abstract int RollDice { get; }
		public abstract int CardScratching { get; }
		public abstract int TileTrackMarkerMoving_1 { get; }
		public abstract int TileTrackMarkerMoving_2 { get; }
		public abstract int TileTrackMarkerMoving_3 { get; }
		public abstract int TileTrackMarkerMoving_4 { get; }
		public abstract int TileTrackMarkerMoving_5 { get; }
		public abstract int TileTrackMarkerMoving_6 { get; }
		public abstract int TileTrackMarkerMoving_7 { get; }
		public abstract int TileTrackMarkerMoving_8 { get; }
		public abstract int TileTrackMarkerMoving_9 { get; }
		public abstract int TileTrackMarkerMoving_10 { get; }
		public abstract int TileTrackMarkerMoving_11 { get; }
		public abstract int TileTrackMarkerMoving_12 { get; }
	}
}
