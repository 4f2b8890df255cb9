/*
 * Static helpers for collections: picking a value from a dictionary keyed by numeric thresholds,
 * building nested lists of fixed sizes, and copying an array into a resized one.
 */
using System;
using System.Collections.Generic;

namespace RALREVAN.Util {
public class Container {
	/// <summary>
	/// Returns the value whose key, parsed as a float, is the largest threshold not above fValue;
	/// for keys "0", "10", "50" and fValue 25 it picks "10". Returns default(T) when every
	/// threshold is above fValue or the dictionary is empty, and float.Parse throws on a
	/// non-numeric key.
	/// </summary>
	public static T GetElementInMinThresholdDictionary<T>( Dictionary<String, T> dct, float fValue ) {
		T tReturn = default(T);
		float fMostFit = float.MinValue;
		foreach( KeyValuePair<String, T> kvp in dct ) {
			float fThreshold = float.Parse( kvp.Key );

			// The strict > means an equal threshold seen later does not replace the first.
			if( fValue >= fThreshold && fThreshold > fMostFit ) {
				fMostFit = fThreshold;
				tReturn = kvp.Value;
			}
		}
		return tReturn;
	}

	/// <summary>
	/// Each overload replaces list with a fresh structure; those without new() leave the innermost
	/// lists empty.
	/// </summary>
	public static void AllocateMultilist<T>( ref List<List<T>> list, int size0 ) {
		list = new List<List<T>>();
		for( int i = 0; i < size0; ++i ) {
			list.Add( new List<T>() );
		}
	}

	public static void AllocateMultilist<T>( ref List<List<T>> list, int size0, int size1 ) where T : new() {
		list = new List<List<T>>();
		for( int i = 0; i < size0; ++i ) {
			List<T> layer1 = new List<T>();
			list.Add( layer1 );
			for( int j = 0; j < size1; ++j ) {
				// default(T) is null only for reference types, so each slot there gets its own new
				// T() object, while value types are filled with default(T).
				layer1.Add( default(T) == null ? new T() : default(T) );
			}
		}
	}

	public static void AllocateMultilist<T>( ref List<List<List<T>>> list, int size0, int size1 ) {
		list = new List<List<List<T>>>();
		for( int i = 0; i < size0; ++i ) {
			List<List<T>> layer1 = new List<List<T>>();
			list.Add( layer1 );
			for( int j = 0; j < size1; ++j ) {
				layer1.Add( new List<T>() );
			}
		}
	}

	public static void AllocateMultilist<T>( ref List<List<List<T>>> list, int size0, int size1, int size2 ) where T : new() {
		list = new List<List<List<T>>>();
		for( int i = 0; i < size0; ++i ) {
			List<List<T>> layer1 = new List<List<T>>();
			list.Add( layer1 );
			for( int j = 0; j < size1; ++j ) {
				List<T> layer2 = new List<T>();
				layer1.Add( layer2 );
				for( int k = 0; k < size2; ++k ) {
					layer2.Add( default(T) == null ? new T() : default(T) );
				}
			}
		}
	}

	public static void AllocateMultilist<T>( ref List<List<List<List<T>>>> list, int size0, int size1, int size2 ) {
		list = new List<List<List<List<T>>>>();
		for( int i = 0; i < size0; ++i ) {
			List<List<List<T>>> layer1 = new List<List<List<T>>>();
			list.Add( layer1 );
			for( int j = 0; j < size1; ++j ) {
				List<List<T>> layer2 = new List<List<T>>();
				layer1.Add( layer2 );
				for( int k = 0; k < size2; ++k ) {
					layer2.Add( new List<T>() );
				}
			}
		}
	}

	public static void AllocateMultilist<T>( ref List<List<List<List<T>>>> list, int size0, int size1, int size2,
	                                         int size3 ) where T : new() {
		list = new List<List<List<List<T>>>>();
		for( int i = 0; i < size0; ++i ) {
			List<List<List<T>>> layer1 = new List<List<List<T>>>();
			list.Add( layer1 );
			for( int j = 0; j < size1; ++j ) {
				List<List<T>> layer2 = new List<List<T>>();
				layer1.Add( layer2 );
				for( int k = 0; k < size2; ++k ) {
					List<T> layer3 = new List<T>();
					layer2.Add( layer3 );
					for( int l = 0; l < size3; ++l ) {
						layer3.Add( default(T) == null ? new T() : default(T) );
					}
				}
			}
		}
	}

	/// <summary>
	/// Shrinking drops the tail and growing pads with default elements: a 5-element array resized
	/// to 3 keeps the first 3.
	/// </summary>
	public static Array ResizeArray( Array array, int newSize ) {
		int originalSize = array.Length;
		// Get the type of the object, if it is not an array, it fails.
		Type elementType = array.GetType().GetElementType();
		
		// Create an Array to get the size from
		System.Array newArray = System.Array.CreateInstance( elementType, newSize );
		
		int numToCopy = System.Math.Min( originalSize, newSize );
		if( numToCopy > 0 )	Array.Copy( array, newArray, numToCopy );

		return newArray;
	}
}
}
