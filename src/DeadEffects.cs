/*
 * Hides two overlay sprites and makes them transparent at start. Each frame afterwards it rebuilds
 * both and turns their renderers on, and Clear returns them to transparent and hidden.
 */
using UnityEngine;

public class DeadEffects : MonoBehaviour {

    public tk2dSprite Mask;
    public tk2dSprite Light;

    void Start()
    {
        Mask.renderer.enabled = false;
        Light.renderer.enabled = false;
        Mask.color = Color.clear;
        Light.color = Color.clear;
        Mask.Build();
        Light.Build();
    }

    void Update()
    {
        Mask.Build();
        Light.Build();
        Mask.renderer.enabled = true;
        Light.renderer.enabled = true;
    }

    public void Clear()
    {
        Mask.color = Color.clear;
        Light.color = Color.clear;
        Mask.ForceBuild();
        Light.ForceBuild();
        Mask.renderer.enabled = false;
        Light.renderer.enabled = false;
    }
}
