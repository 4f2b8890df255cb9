using System;

/// <summary>
/// Tile bits. The rendering on these depend on the wrapper.
/// </summary>
[Flags]
public enum tk2dTileFlags
{
  /// <summary>
  /// The flags occupy bits 24 to 26, leaving the low bits free for other tile data in the same int.
  /// </summary>
  None = 0
  , FlipX = 1 << 24
  , FlipY = 1 << 25
  , Rot90 = 1 << 26
}
