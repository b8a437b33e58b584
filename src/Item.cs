using UnityEngine;

/// <summary>
/// A pickup on the course: coin, heart or boost. Picked-up coins and boosts leave the course.
/// </summary>
public class Item : MonoBehaviour
{
    private const float TEXT_TIME = 1.0f;

    public void ObtainedCoin()
    {
        gameObject.SetActive(false);
    }

    /// <summary>The index-th boost icon of the HUD lights up.</summary>
    public void ObtainedBoost(int index)
    {
        GameUIManager.I.ShowBoostIcon(index);
        gameObject.SetActive(false);
    }

    /// <summary>A text shown at the position for a short time.</summary>
    public void ShowText(string text, Vector3 position)
    {
        var go = new GameObject("Text " + text);
        go.transform.position = position;
        go.AddComponent<TextMesh>().text = text;
        Destroy(go, TEXT_TIME);
    }
}
