using System;

/// <summary>
/// Represents an 128bit value. 
/// </summary>
internal struct SwrveABCDStruct
{
	/// <summary>
	/// A, B, C and D together hold the four 32-bit words of the 128-bit value.
	/// </summary>
	public UInt32 A;
	public UInt32 B;
	public UInt32 C;
	public UInt32 D;
}
