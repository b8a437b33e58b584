using UnityEngine;

/// <summary>
/// Holds the level sets of the course; the first one picks the starting background. Each run gets
/// a fresh course from the scene's prefab.
/// </summary>
public class Generator : Singleton<Generator>
{
    public LevelSetList levelSetList;

    [SerializeField]
    private GameObject m_CoursePrefab;
    private GameObject m_Course;

    /// <summary>The last run's course goes; a new one takes its place.</summary>
    public void Reset()
    {
        if (m_Course != null) { Destroy(m_Course); }
        m_Course = (GameObject)Instantiate(m_CoursePrefab);
    }
}
