using UnityEngine;

/// <summary>
/// A ground piece; TILE_SIZE is the size of one tile of its art.
/// </summary>
public abstract class GroundAbstract : MonoBehaviour
{
    public abstract Vector2 TILE_SIZE { get; }
}
