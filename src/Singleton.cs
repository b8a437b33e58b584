using UnityEngine;

/// <summary>
/// One instance per scene: the one that woke up in the scene, else the scene's active one, else a
/// new GameObject carrying T.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_Instance;

    public static T I
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<T>();
            }
            if (s_Instance == null)
            {
                s_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return s_Instance;
        }
    }

    public static T GetInstance()
    {
        return I;
    }

    protected virtual void Awake()
    {
        s_Instance = this as T;
    }
}
