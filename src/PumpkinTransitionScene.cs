using UnityEngine;
using System.Collections;

public class PumpkinTransitionScene : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Transition()
    {
        // Resetting alpha over zero time stops a running fade before the new one begins.
        TweenAlpha.Begin(this.gameObject, 0, 0.3f);//if another animation alpha is playing
        gameObject.SetActive(true);
        // Fades in over 0.2 s; the coroutine then waits the same 0.2 s before fading out.
        TweenAlpha.Begin(this.gameObject, 0.2f, 1);
        StartCoroutine(DisappearTransitionScene());
    }

    IEnumerator DisappearTransitionScene()
    {
        yield return new WaitForSeconds(0.2f);
        TweenAlpha.Begin(this.gameObject, 0.4f, 0);
        // Waits for the 0.4 s fade out to end before hiding, so the fade stays visible.
        yield return new WaitForSeconds(0.4f);
        gameObject.SetActive(false);
    }
}
