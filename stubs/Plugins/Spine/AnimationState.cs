// Stands in for Spine's AnimationState, AnimationStateData, TrackEntry and Skeleton: tracks of named animations whose time advances on Update and which raise Complete and End.
namespace Spine
{
	using System;
	using System.Collections.Generic;

	public class AnimationStateData
	{
		public AnimationStateData(SkeletonData pSkeletonData)
		{
			SkeletonData = pSkeletonData;
		}

		public SkeletonData SkeletonData { get; private set; }
	}

	/// <summary>
	/// One skeleton instance: its data and its alpha; a skin set must be one of the data's. No bones
	/// or slots are posed, so the setup pose has nothing to restore.
	/// </summary>
	public class Skeleton
	{
		public Skeleton(SkeletonData pData)
		{
			Data = pData;
		}

		public SkeletonData Data { get; private set; }
		public float a = 1f;

		public void SetSkin(string strSkinName)
		{
			if (Data.FindSkin(strSkinName) == null)
				throw new ArgumentException("Skin not found: " + strSkinName, "strSkinName");
		}

		public void SetToSetupPose()
		{
		}
	}

	/// <summary>
	/// One queued or playing animation on a track.
	/// </summary>
	public class TrackEntry
	{
		internal TrackEntry m_pNext;		//	Queued after this one.
		internal float m_fTime;				//	Seconds since it became current; negative while its delay runs.
		internal float m_fStartDelay;		//	Seconds after the previous entry's start at which this one takes over.
		internal bool m_bCompleted;			//	A non-looping entry completes once.

		internal TrackEntry(Animation pAnimation, bool bLoop)
		{
			Animation = pAnimation;
			Loop = bLoop;
		}

		public Animation Animation { get; private set; }
		public bool Loop { get; set; }

		public event AnimationState.StartEndDelegate End;
		public event AnimationState.CompleteDelegate Complete;

		internal void OnEnd(AnimationState pState, int iTrackIndex)
		{
			if (End != null)
				End(pState, iTrackIndex);
		}

		internal void OnComplete(AnimationState pState, int iTrackIndex, int iLoopCount)
		{
			if (Complete != null)
				Complete(pState, iTrackIndex, iLoopCount);
		}
	}

	/// <summary>
	/// Plays animations on numbered tracks. An entry added with a delay of zero or less starts
	/// when the entry before it has played through once (plus the delay); a looping entry raises
	/// Complete at the end of every loop, a non-looping one once, and holds until it is replaced.
	/// </summary>
	public class AnimationState
	{
		public delegate void StartEndDelegate(AnimationState state, int trackIndex);
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		private List<TrackEntry> m_lst_pTracks = new List<TrackEntry>();

		public AnimationState(AnimationStateData pData)
		{
			Data = pData;
		}

		public AnimationStateData Data { get; private set; }

		public TrackEntry GetCurrent(int iTrackIndex)
		{
			return iTrackIndex < m_lst_pTracks.Count ? m_lst_pTracks[iTrackIndex] : null;
		}

		public TrackEntry AddAnimation(int iTrackIndex, string strAnimationName, bool bLoop, float fDelay)
		{
			Animation pAnimation = Data.SkeletonData.FindAnimation(strAnimationName);
			if (pAnimation == null)
				throw new ArgumentException("Animation not found: " + strAnimationName, "strAnimationName");

			TrackEntry pEntry = new TrackEntry(pAnimation, bLoop);
			while (m_lst_pTracks.Count <= iTrackIndex)
				m_lst_pTracks.Add(null);

			TrackEntry pLast = m_lst_pTracks[iTrackIndex];
			if (pLast == null)
			{
				pEntry.m_fTime = -Math.Max(fDelay, 0f);
				m_lst_pTracks[iTrackIndex] = pEntry;
				return pEntry;
			}

			while (pLast.m_pNext != null)
				pLast = pLast.m_pNext;
			if (fDelay <= 0f)
				fDelay = Math.Max(fDelay + pLast.Animation.Duration, 0f);
			pEntry.m_fStartDelay = fDelay;
			pLast.m_pNext = pEntry;
			return pEntry;
		}

		public void Update(float fDelta)
		{
			for (int i = 0; i < m_lst_pTracks.Count; ++i)
			{
				TrackEntry pEntry = m_lst_pTracks[i];
				if (pEntry == null)
					continue;

				float fOldTime = pEntry.m_fTime;
				float fNewTime = fOldTime + fDelta;
				pEntry.m_fTime = fNewTime;
				if (fNewTime < 0f)
					continue;

				float fDuration = pEntry.Animation.Duration;
				if (pEntry.Loop)
				{
					int iOldLoops = fDuration > 0f ? (int)(Math.Max(fOldTime, 0f) / fDuration) : 0;
					int iNewLoops = fDuration > 0f ? (int)(fNewTime / fDuration) : iOldLoops + 1;
					if (iNewLoops > iOldLoops)
						pEntry.OnComplete(this, i, iNewLoops);
				}
				else if (!pEntry.m_bCompleted && fNewTime >= fDuration)
				{
					pEntry.m_bCompleted = true;
					pEntry.OnComplete(this, i, 1);
				}

				// A handler may have cleared or refilled the track.
				if (GetCurrent(i) != pEntry)
					continue;

				TrackEntry pNext = pEntry.m_pNext;
				if (pNext != null && pEntry.m_fTime >= pNext.m_fStartDelay)
				{
					pNext.m_fTime = pEntry.m_fTime - pNext.m_fStartDelay;
					m_lst_pTracks[i] = pNext;
					pEntry.m_pNext = null;
					pEntry.OnEnd(this, i);
				}
			}
		}

		/// <summary>
		/// Removes the track's entries; the one playing raises End.
		/// </summary>
		public void ClearTrack(int iTrackIndex)
		{
			TrackEntry pEntry = GetCurrent(iTrackIndex);
			if (pEntry == null)
				return;
			m_lst_pTracks[iTrackIndex] = null;
			pEntry.m_pNext = null;
			pEntry.OnEnd(this, iTrackIndex);
		}

		public void ClearTracks()
		{
			for (int i = 0; i < m_lst_pTracks.Count; ++i)
				ClearTrack(i);
		}
	}
}
