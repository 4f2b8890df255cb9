/*
 * Tracks a bucket that fills at a steady rate with time, from the moment it was last emptied to
 * the moment it becomes full, and holds that fraction of a maximum resource collection. All
 * moments come from TimeManager and are stored as ints, so WriteData and ReadData can carry a
 * partly filled bucket across a save. The bucket counts as collectible once the current moment
 * reaches a moment set by the fill time times the necessary fullness. EmptyBucket starts a new
 * cycle from now, while SetSecondsToFillCompletely changes the fill time and keeps the progress
 * already made.
 */
using UnityEngine;
using RALREVAN;



//============================
// ResourceGenerationBucket.cs
//============================
namespace RALREVAN
{
	/// <summary>
	/// Accumulates a maximum amount of resources over a given time, collectible once a required fullness is reached.
	/// </summary>
	public class ResourceGenerationBucket
	{
		private int m_iMomentBucketWasEmptiedLast = 0;
		private int m_iMomentBucketBecomesFull = 0;
		private int m_iMomentBucketBecomesCollectible = 0;
		/// <summary>
		/// The fraction of a full fill needed before collecting, expected between 0 and 1.
		/// </summary>
		private float m_fNecessaryFullnessToCollect;
		private int m_iSecondsToFillCompletely;
		private ResourceCollection m_pResourceMax;

		public ResourceGenerationBucket(int iMode, ResourceGenerationBucketData pData)
		{
			ReadData (iMode, pData);
		}

		public ResourceGenerationBucket(ResourceCollection pResourceMax, int iSecondsToFillCompletely, float fNecessaryFullnessToCollect)
		{
			m_pResourceMax = pResourceMax;

			m_iSecondsToFillCompletely = iSecondsToFillCompletely;

			m_fNecessaryFullnessToCollect = fNecessaryFullnessToCollect;

			EmptyBucket ();
		}

		public ResourceGenerationBucketData WriteData(int iMode)
		{
			ResourceGenerationBucketData pData = new ResourceGenerationBucketData ();
			pData.MomentBucketWasEmptiedLast = m_iMomentBucketWasEmptiedLast;
			pData.MomentBucketBecomesFull = m_iMomentBucketBecomesFull;
			pData.MomentBucketBecomesCollectible = m_iMomentBucketBecomesCollectible;
			pData.NecessaryFullnessToCollect = m_fNecessaryFullnessToCollect;
			pData.SecondsToFillCompletely = m_iSecondsToFillCompletely;
			pData.ResourceMax = m_pResourceMax.WriteData (iMode);
			return pData;
		}

		public bool IsBucketCollectible()
		{
			return TimeManager.Get.HasMomentBeenReached (m_iMomentBucketBecomesCollectible);
		}

		public bool IsBucketFull()
		{
			return TimeManager.Get.HasMomentBeenReached (m_iMomentBucketBecomesFull);
		}

		/// <summary>
		/// E.g. max 100 gold, 30 s fill time, 12 s since emptying gives fullness 0.4 and so 40
		/// gold, rounded toward zero. When full, the stored max object itself is returned, so a
		/// caller that changes it changes the bucket's maximum.
		/// </summary>
		public ResourceCollection GetBucketContents()
		{
			float fRatio = GetBucketFullness ();

			if (fRatio == 1f)
				return m_pResourceMax;

			ResourceCollection pResourceContents = new ResourceCollection(m_pResourceMax);
			pResourceContents.MultiplyResourceCountsByFactor (GetBucketFullness (), RoundType.CloserToZero);
			return pResourceContents;
		}

		public void EmptyBucket()
		{
			m_iMomentBucketWasEmptiedLast = TimeManager.Get.GetFutureMomentFromNow (0);

			m_iMomentBucketBecomesFull = TimeManager.Get.GetFutureMomentFromNow (m_iSecondsToFillCompletely);
			// E.g. a 60 s fill time with 0.5 needed makes the bucket collectible 30 s after
			// emptying; the int cast truncates any fraction.
			m_iMomentBucketBecomesCollectible = TimeManager.Get.GetFutureMomentFromNow ((int)( (float)m_iSecondsToFillCompletely * m_fNecessaryFullnessToCollect ));
		}

		public void SetResourceMax(ResourceCollection pResourceMax)
		{
			m_pResourceMax = pResourceMax;
		}

		/// <summary>
		/// Moves the full moment by the change in fill time so progress is kept, e.g. going from
		/// 100 s to 80 s brings the full moment 20 s earlier. The collectible moment is worked out
		/// again from the emptied moment.
		/// </summary>
		public void SetSecondsToFillCompletely(int iSecondsToFillCompletely)
		{
			int iUpgradeAmount = iSecondsToFillCompletely - m_iSecondsToFillCompletely;
			m_iSecondsToFillCompletely += iUpgradeAmount;

			m_iMomentBucketBecomesFull += iUpgradeAmount;

			m_iMomentBucketBecomesCollectible = m_iMomentBucketWasEmptiedLast + (int)( (float)m_iSecondsToFillCompletely * m_fNecessaryFullnessToCollect );
		}

		protected void ReadData(int iMode, ResourceGenerationBucketData pData)
		{
			m_iMomentBucketWasEmptiedLast = pData.MomentBucketWasEmptiedLast;
			m_iMomentBucketBecomesFull = pData.MomentBucketBecomesFull;
			m_iMomentBucketBecomesCollectible = pData.MomentBucketBecomesCollectible;
			m_fNecessaryFullnessToCollect = pData.NecessaryFullnessToCollect;
			m_iSecondsToFillCompletely = pData.SecondsToFillCompletely;
			m_pResourceMax = new ResourceCollection (iMode, pData.ResourceMax);
		}

		/// <summary>
		/// The share of the fill time that has passed since emptying, clamped to 0..1.
		/// </summary>
		private float GetBucketFullness()
		{
			return Mathf.Clamp01 ((float)(TimeManager.Get.GetCurrentMoment() - m_iMomentBucketWasEmptiedLast)  / (float)(m_iMomentBucketBecomesFull - m_iMomentBucketWasEmptiedLast) );
		}
	}

}
