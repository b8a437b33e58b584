/*
 * Runs screen-wide effects: a colour flash, the boost start and finish animations, the death
 * sequence and the start animation. Most effects are coroutines that activate an object, wait
 * until its animation stops, and then deactivate it or call a callback. Reset hides the death,
 * flash and boost objects again.
 */
using UnityEngine;
using System.Collections;

public class EffectManager :Singleton<EffectManager> {

    public tk2dSlicedSprite Foreground;
    public tk2dSpriteAnimator BoostEffect;
    public tk2dSpriteAnimator BoostFinishEffect;
    public GameObject DeadEffectObjects;
    public GameObject StartEffect;

    public void Reset()
    {
        DeadEffectObjects.gameObject.SetActive(false);
        DeadEffectObjects.GetComponent<DeadEffects>().Clear();
        Foreground.gameObject.SetActive(false);
        BoostEffect.gameObject.SetActive(false);
    }

    public void Flash()
    {
        // The default flash is white, fading in over 0.5 s and out over 0.5 s, one second in all.
        Flash(0.5f, new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f));
    }

    /// <summary>
    /// Tweens Foreground from color1 to color2, then on completion tweens it back to color1, then
    /// deactivates it.
    /// </summary>
    public void Flash(float time,Color color1, Color color2)
    {
        Foreground.gameObject.SetActive(true);
        Foreground.color = Color.clear;
        iTween.ValueTo(Foreground.gameObject, iTween.Hash("from", color1, "to", color2, "time", time, "onupdate", (System.Action<Color>)( (c) => {
            Foreground.color = c;
        }), "oncomplete", (System.Action<Color>)((c) => {
            iTween.ValueTo(Foreground.gameObject, iTween.Hash("from", color2, "to", color1, "time", time, "onupdate", (System.Action<Color>)((c2) =>
            {
                Foreground.color = c2;
            }), "oncomplete", (System.Action<Color>)((c2) => {
                Foreground.gameObject.SetActive(false);
            })));
        })));
    }

    public void Boost()
    {
        StartCoroutine(_Boost());
    }

    /// <summary>
    /// The animation is polled only after each physics step, so the object stays active for at
    /// least one step even when the clip ends at once.
    /// </summary>
    public IEnumerator _Boost()
    {
        BoostEffect.Play("Boost");
        BoostEffect.gameObject.SetActive(true);
        while(true)
        {
            yield return new WaitForFixedUpdate();
            if(!BoostEffect.IsPlaying("Boost"))
            {
                break;
            }
        }
        BoostEffect.gameObject.SetActive(false);
    }

    public void BoostFinish()
    {
        StartCoroutine(_BoostFinish());
    }

    public IEnumerator _BoostFinish()
    {
        BoostEffect.Play("BoostFinish");
        BoostEffect.gameObject.SetActive(true);
        while (true)
        {
            yield return new WaitForFixedUpdate();
            if (!BoostEffect.IsPlaying("BoostFinish"))
            {
                break;
            }
        }
        BoostEffect.gameObject.SetActive(false);
    }

    public void DeadEffect(System.Action action)
    {
        StartCoroutine(_DeadEffect(action));
    }

    /// <summary>
    /// Reactivates the death objects every frame until their Animation stops, then calls the
    /// optional action. The first check comes after one end of frame, so the objects are active
    /// before the first poll.
    /// </summary>
    public IEnumerator _DeadEffect(System.Action action)
    {
        while(true)
        {
            yield return new WaitForEndOfFrame();
            DeadEffectObjects.SetActive(true);
            if (!DeadEffectObjects.animation.isPlaying)
            {
                break;
            }
        }
        if(action != null)
        {
            action();
        }
    }

    private void ModifyUIByLanguage()
    {
        if (ApplicationManager.CurrentLanguage != MessageData.LANGUAGE.JAPAN)
        {
            // Expects children named Start1 to StartN. Each call shows the sprite's "_en" version.
            for (int i = 1; i <= StartEffect.transform.childCount; i++)
            {
                var go = StartEffect.transform.FindChild("Start" + i.ToString()).gameObject;
                var sprite = go.GetComponent<tk2dSprite>();
                Debug.Log("sprite : " + sprite.CurrentSprite.name);
                // Stripping _en first keeps repeat calls stable: a sprite named Start1 becomes
                // Start1_en, and Start1_en stays Start1_en.
                sprite.SetSprite(sprite.CurrentSprite.name.Replace("_en", "") + "_en");
            }
        }
    }

    public void ShowStart(System.Action action)
    {
        ModifyUIByLanguage();
        StartCoroutine(_ShowStart(action));
    }

    /// <summary>
    /// Activates and plays the start animation, waits frame by frame until it stops, then hides it
    /// and calls onComplete if one was given.
    /// </summary>
    public IEnumerator _ShowStart(System.Action onComplete)
    {
        StartEffect.SetActive(true);
        StartEffect.animation.Play();
        while (StartEffect.animation.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }
        StartEffect.SetActive(false);
        if(onComplete != null)
        {
            onComplete();
        }
    }

}
