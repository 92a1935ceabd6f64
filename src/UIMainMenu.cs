/*
 * Plays the title sequence. The logo and logotype fade in with their shadows, then the prompt text
 * fades in. Once any key is held, the camera is sent to gameplay while everything fades out, and
 * GameplayManager.StartGame is called one second later. Awake stores the component in a static
 * field and starts the sequence, so the static ShowAnimation works only after an instance has
 * awoken.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMainMenu : MonoBehaviour {

    private static UIMainMenu instance;

    [SerializeField]
    private Image logo;
    [SerializeField]
    private Image logotype;
    [SerializeField]
    private Text anyKey;
    private float shadowAlpha;

    private void Awake()
    {
        instance = this;
        // This is read once so every fade scales the shadow to its authored alpha: with 0.6, at i
        // = 0.5 the shadow alpha is 0.3.
        shadowAlpha = logo.GetComponent<Shadow>().effectColor.a;
        ShowAnimation();
    }

    public static void ShowAnimation()
    {
        // This throws a NullReferenceException if no UIMainMenu has run Awake.
        instance.ShowAnimationInstance();
    }

    private void ShowAnimationInstance()
    {
        StartCoroutine(ShowAnimationCorout());
    }

    IEnumerator ShowAnimationCorout()
    {
        float gray = anyKey.color.r;
        anyKey.color = new Color(gray, gray, gray, 0);
        // Alpha climbs at two units per second, so each fade lasts about half a second; the loop
        // exits before i reaches 1, so the last alpha drawn is just below full.
        for (float i = 0; i < 1; i += Time.deltaTime * 2)
        {
            logo.color = new Color(1, 1, 1, i);
            logo.GetComponent<Shadow>().effectColor = new Color(0, 0, 0, shadowAlpha * i);
            logotype.color = new Color(1, 1, 1, i);
            logotype.GetComponent<Shadow>().effectColor = new Color(0, 0, 0, shadowAlpha * i);
            yield return null;
        }
        for (float i = 0; i < 1; i += Time.deltaTime * 2)
        {
            anyKey.color = new Color(gray, gray, gray, i);
            yield return null;
        }
        yield return new WaitForSeconds(0.1f);
        while (!Input.anyKey)
            yield return null;
        CameraMovement.ToGameplay(1f);
        // HideAnimation runs alongside this coroutine, and its half-second fade ends inside the
        // one-second wait below.
        StartCoroutine(HideAnimation());
        yield return new WaitForSeconds(1);
        GameplayManager.instance.StartGame();
    }

    IEnumerator HideAnimation()
    {
        float gray = anyKey.color.r;
        anyKey.color = new Color(gray, gray, gray, 0);
        for (float i = 1; i > 0; i -= Time.deltaTime * 2)
        {
            logo.color = new Color(1, 1, 1, i);
            logo.GetComponent<Shadow>().effectColor = new Color(0, 0, 0, shadowAlpha * i);
            logotype.color = new Color(1, 1, 1, i);
            logotype.GetComponent<Shadow>().effectColor = new Color(0, 0, 0, shadowAlpha * i);
            anyKey.color = new Color(gray, gray, gray, i);
            yield return null;
        }
    }

}
