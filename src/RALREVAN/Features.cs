/*
 * Declares a feature-name constant and a marker attribute for fields or properties holding file
 * paths.
 */
using UnityEngine;
using System;

namespace RALREVAN
{
	public class Features
	{
		public const string IAP = "IAP";
	}

	[AttributeUsage( AttributeTargets.Field | AttributeTargets.Property )]
	public class FilePathAttribute : PropertyAttribute { };
}
