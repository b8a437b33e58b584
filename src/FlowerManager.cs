using UnityEngine;

/// <summary>
/// Flowers grow where the runner has passed.
/// </summary>
public class FlowerManager : Singleton<FlowerManager>
{
    [SerializeField]
    private GameObject m_FlowerPrefab;

    public void Emit(Vector2 point)
    {
        var flower = Instantiate(m_FlowerPrefab, point, Quaternion.identity) as GameObject;
        flower.transform.parent = transform;
    }

    /// <summary>The last run's flowers go.</summary>
    public void Reset()
    {
        foreach (Transform flower in transform) { Destroy(flower.gameObject); }
    }
}
