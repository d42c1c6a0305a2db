// Slide Show objects
// Developed with Unity 3.0.0f4

using UnityEngine;
using System.Collections;

public class SlideShow : MonoBehaviour
{
    public Texture2D[] slides;

    /// <summary>
    /// Records which end _Fader rests at. Each transition loads the texture slot paired with the
    /// other end and fades toward it.
    /// </summary>
    enum Fader
    {
        Zero,
        One
    }

    Material material;
    Fader fader;
    /// <summary>
    /// Index of the slide to load on the next transition, wrapping past the last slide.
    /// </summary>
    int nextSlide;

    public void Awake()
    {
        material = renderer.material;
    }

    public void Start()
    {
        FirstSlide();
    }

    IEnumerator TestSlideShow()
    {
        while (true)
        {
            yield return new WaitForSeconds(2);
            NextSlide(0.5f);
        }
    }

    public void FirstSlide()
    {
        // Shows slide 0 in _tex0 with _Fader at 0, so at least one slide is needed.
        fader = Fader.Zero;
        material.SetTexture("_tex0", slides[0]);
        material.SetFloat("_Fader", 0);
        nextSlide = 1;
    }

    public void NextSlide(float fadeTime)
    {
        StartCoroutine(DoNextSlide(fadeTime));
    }

    IEnumerator DoNextSlide(float fadeTime)
    {
        float time;
        switch (fader)
        {
            case Fader.Zero:

                material.SetTexture(
                    "_tex1",
                    slides[nextSlide]);
                // With three slides the loads go slide 1 into _tex1, then slide 2 into _tex0, then
                // slide 0 into _tex1.
                nextSlide = (nextSlide + 1) % slides.Length;

                fader = Fader.One;

                time = 0;
                // time grows before it is divided, so the final pass always writes exactly 1. A
                // fadeTime of 0 jumps there in one frame.
                while (time <= fadeTime)
                {
                    time += Time.deltaTime;
                    float v = time / fadeTime;
                    if (v > 1)
                    {
                        v = 1;
                    }
                    material.SetFloat("_Fader", v);
                    yield return null;
                }
                break;

            case Fader.One:

                material.SetTexture(
                    "_tex0",
                    slides[nextSlide]);
                nextSlide = (nextSlide + 1) % slides.Length;

                fader = Fader.Zero;

                time = 0;
                while (time <= fadeTime)
                {
                    time += Time.deltaTime;
                    float v = time / fadeTime;
                    if (v > 1)
                    {
                        v = 1;
                    }
                    // Mirror of the case above, fading _Fader from 1 back to 0.
                    material.SetFloat("_Fader", 1f - v);
                    yield return null;
                }
                break;
        }
    }
}
