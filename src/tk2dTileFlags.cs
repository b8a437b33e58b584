using UnityEngine;
using System;

/// <summary> Tile Flags, stored in upper 8 bits of the tile </summary>
[Flags]
public enum tk2dTileFlags {
    None		= 0,
    /// <summary>
    /// 16 + 8 gives bit 24, so the flags sit above the low 24 bits.
    /// </summary>
    FlipX		= 1 << (16 + 8),	// horizontal flip
    FlipY		= 1 << (16 + 9),	// vertical flip
    Rot90		= 1 << (16 + 10),
}
