using UnityEngine;

/// <summary>
/// A piece of the course; running through its "_Edge" child switches to background StageIndex.
/// </summary>
public class MapChip : MonoBehaviour
{
    public int StageIndex;
}
