/*
 * Counts a label from one integer to another with an iTween value tween, then plays a pop effect
 * on a clone of the label. The clone scales to twice its size while fading out. Only when that
 * scale tween completes does the caller's callback run and the component disable itself.
 * StartAnimation must come first, since it stores the callback that the last step uses.
 */
using System.Collections;
using UnityEngine;

public class AnimNumber : MonoBehaviour
{
    public delegate void OnFinishAnimation();

    public UILabel targetLabel;
    private UILabel tweeningLabel;
    private OnFinishAnimation finishCallback = null;

    public void StartAnimation(int from, int to, OnFinishAnimation callback)
    {
        finishCallback = callback;
        targetLabel.text = from.ToString();

        // Duration is half a second per hundred units, clamped to 0.5–3 s. From 0 to 200 gives 1
        // s, 0 to 1000 gives 5 s and is capped at 3, and a count-down gives a negative time that
        // is raised to 0.5.
        float tweenTime = (float)(to - from) * 0.5f / 100f;
        if (tweenTime > 3)
        {
            tweenTime = 3;
        }
        else if (tweenTime < 0.5)
        {
            tweenTime = 0.5f;
        }
        // iTween calls tweenNumberValue and onFinishTweenAnimation by name on this object, so
        // renaming those methods silently breaks the counting and the rest of the chain.
        Hashtable data = iTween.Hash("from", from, "to", to, "time", tweenTime, "onUpdate", "tweenNumberValue",
            "oncompletetarget", gameObject, "oncomplete", "onFinishTweenAnimation");

        iTween.ValueTo(gameObject, data);
    }

    void tweenNumberValue(int value)
    {
        targetLabel.text = value.ToString();
    }

    void onFinishTweenAnimation()
    {
        StartCoroutine(StartFadeOutAnimation());
    }

    IEnumerator StartFadeOutAnimation()
    {
        yield return null;
        Vector3 from = targetLabel.transform.localScale;
        Vector3 to = targetLabel.transform.localScale * 2;

        GameObject go = Instantiate(targetLabel.gameObject) as GameObject;
        go.transform.parent = targetLabel.transform.parent;
        go.transform.localScale = targetLabel.transform.localScale;
        go.transform.localPosition = new Vector3(targetLabel.transform.localPosition.x,
            targetLabel.transform.localPosition.y, targetLabel.transform.localPosition.z - 1.0f);
        tweeningLabel = go.GetComponent<UILabel>();
        tweeningLabel.depth = targetLabel.depth + 10;

        Hashtable data = iTween.Hash("from", from, "to", to, "time", 0.3f, "onUpdate", "fadeOutValue",
            "oncompletetarget", gameObject, "oncomplete", "OnFinishedFadeoutAnimation");
        Hashtable alphaData = iTween.Hash("from", 1.0f, "to", 0f, "time", 0.3f, "onUpdate", "alphaValue");

        iTween.ValueTo(gameObject, data);
        iTween.ValueTo(gameObject, alphaData);
    }

    void fadeOutValue(Vector3 value)
    {
        tweeningLabel.transform.localScale = value;
    }

    void alphaValue(float value)
    {
        tweeningLabel.alpha = value;
    }

    private void OnFinishedFadeoutAnimation()
    {
        Debug.Log ("===== Finished animation");
        if (finishCallback != null)
        {
            finishCallback ();
        }
        enabled = false;
    }
}
