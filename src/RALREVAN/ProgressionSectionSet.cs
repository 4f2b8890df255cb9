/*
 * Maps a time to a value through a chain of sections. Each section spans TimeInteral seconds,
 * going from the previous section's EndValue (StartValue for the first) to its own EndValue,
 * shaped by its AnimationCurve. Past the last section the value is either held or keeps stepping
 * by the last section's change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace RALREVAN
{
	[Serializable]
	public class ProgressionSectionSet
	{	
		public float StartValue;
		
		// Once complete, either stop progressing and remain at the end value
		// or continue progressing at the same speed
		public enum ProgressionMethodType
		{
			ContinueProgression,
			CapProgression,
		}
		
		public ProgressionMethodType ProgressionMethod;
		
		[Serializable]
		public class ProgressionSection
		{
			public float TimeInteral;
			public float EndValue;
			public AnimationCurve Curve;
		}
		
		public List<ProgressionSection> Sections=new List<ProgressionSection>();
		
		public float GetMultiplierAtTime(float fTime)
		{
			// A time of zero, or an empty list, gives StartValue.
			if(fTime==0.0f || Sections.Count==0)
			{
				return StartValue;
			}
			
			float		fTimeElapsed=0.0f;
			float		fCurrentStartValue=0.0f;
			ProgressionSection pSectionForTime=null;
			bool		bFoundSection=false;
			// If no section contains the time, the loop ends with pSectionForTime on the last
			// section, fCurrentStartValue at its start value and fTimeElapsed at the total length
			// of all sections.
			for(int i=0;i<Sections.Count;++i)
			{
				pSectionForTime=Sections[i];
				
				if(i==0)
				{
					fCurrentStartValue=StartValue;
				}
				else
				{
					fCurrentStartValue=Sections[i-1].EndValue;
				}
				
				if(fTime<=fTimeElapsed + pSectionForTime.TimeInteral)
				{
					bFoundSection=true;
					break;
				}
				else
				{
					fTimeElapsed+=pSectionForTime.TimeInteral;
				}
			}
			
			// If we have a section then interpolate
			if(bFoundSection)
			{
				if(fTime - fTimeElapsed > pSectionForTime.TimeInteral)
				{
					throw new System.Exception("(fTime - fTimeElapsed) is greater than time interval... please revise.");
				}
				// The curve reshapes the position within the section before interpolating. With
				// StartValue 1 and one section of 2 seconds ending at 3, a time of 1 gives a ratio
				// of 0.5 before the curve is applied.
				float fRatioWithinSection=(fTime - fTimeElapsed) / pSectionForTime.TimeInteral;
				
				fRatioWithinSection=pSectionForTime.Curve.Evaluate(fRatioWithinSection);
				
				return RALREVAN.Util.Math.GetInterpolatedValue(fCurrentStartValue,pSectionForTime.EndValue, fRatioWithinSection, true);
			}
			
			if(ProgressionMethod==ProgressionMethodType.CapProgression)
			{
				return pSectionForTime.EndValue;
			}
			else if(ProgressionMethod==ProgressionMethodType.ContinueProgression)
			{
				// Repeats the last section's change over and over. Take a last section going from
				// 3 to 5, with 2-second sections and 6 seconds in total. For a time of 9, the
				// start becomes 5 and the end 7. The loop then moves to an elapsed time of 8, a
				// start of 7 and an end of 9. The ratio is (9-8)/2=0.5.
				float fNextValueInterval=pSectionForTime.EndValue-fCurrentStartValue;
				fCurrentStartValue+=fNextValueInterval;
				
				float fNextEndValue=pSectionForTime.EndValue + fNextValueInterval;
				
				while(fTimeElapsed + pSectionForTime.TimeInteral < fTime)
				{
					fTimeElapsed+=pSectionForTime.TimeInteral;
					fCurrentStartValue+=fNextValueInterval;
					fNextEndValue+=fNextValueInterval;
				}
				
				if(fTime - fTimeElapsed > pSectionForTime.TimeInteral)
				{
					throw new System.Exception("(fTime - fTimeElapsed) is greater than time interval... please revise.");
				}
				float fRatioWithinSection=(fTime - fTimeElapsed) / pSectionForTime.TimeInteral;
				
				fRatioWithinSection=pSectionForTime.Curve.Evaluate(fRatioWithinSection);
				
				return RALREVAN.Util.Math.GetInterpolatedValue(fCurrentStartValue,fNextEndValue, fRatioWithinSection, true);
			}
			
			// Reached only for enum values other than the two handled above.
			throw new System.Exception("ProgressionMethodType " + ProgressionMethod + " not implemented... please revise.");
		}
		
		
	}
}
