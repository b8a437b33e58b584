// Stand-in for the 2D Toolkit (tk2d) sprite library, written for this project's callers only: the members they use.
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition
{
    public string name = "";
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

    internal tk2dSpriteDefinition Find(string name)
    {
        return spriteDefinitions == null ? null : spriteDefinitions.FirstOrDefault(d => d != null && d.name == name);
    }
}

/// <summary>A sprite known by its name in its collection; nothing is drawn.</summary>
public class tk2dBaseSprite : MonoBehaviour
{
    public tk2dSpriteCollectionData Collection;
    [SerializeField] string m_SpriteName = "";
    [SerializeField] Color m_Color = Color.white;
    tk2dSpriteDefinition m_Loose;

    public Color color { get { return m_Color; } set { m_Color = value; } }

    /// <summary>The collection's definition of the current name; without one, a definition of that name.</summary>
    public tk2dSpriteDefinition CurrentSprite
    {
        get
        {
            var found = Collection != null ? Collection.Find(m_SpriteName) : null;
            if (found != null) { return found; }
            if (m_Loose == null || m_Loose.name != m_SpriteName) { m_Loose = new tk2dSpriteDefinition { name = m_SpriteName }; }
            return m_Loose;
        }
    }

    /// <summary>Switches to the named sprite; a name the collection lacks is an error and changes nothing.</summary>
    public bool SetSprite(string name)
    {
        if (Collection != null && Collection.Find(name) == null)
        {
            Debug.LogError("SetSprite - Sprite not found in collection: " + name);
            return false;
        }
        m_SpriteName = name;
        Build();
        return true;
    }

    // There is no mesh to rebuild here: the colour and sprite are read straight from the fields.
    public void Build() { }
    public void ForceBuild() { }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
    [SerializeField] Vector2 m_Dimensions = new Vector2(50f, 50f);
    /// <summary>Size in pixels.</summary>
    public Vector2 dimensions { get { return m_Dimensions; } set { m_Dimensions = value; } }
}

/// <summary>Sprite clips without frame data: a clip plays and is done at the next frame.</summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
    string m_Clip;
    int m_PlayingUntil;

    public void Play(string name)
    {
        Host.Played.Add(gameObject.name + ":" + name);
        m_Clip = name;
        m_PlayingUntil = Host.FrameCount + 1;
    }

    public bool IsPlaying(string name) { return m_Clip == name && Host.FrameCount < m_PlayingUntil; }
}

public class tk2dCamera : MonoBehaviour
{
    public float ZoomFactor = 1f;
}
