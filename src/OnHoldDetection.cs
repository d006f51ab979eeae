/*
 * Tells a tap from a press-and-hold on an NGUI widget. A press starts a timer at the pointer
 * position. Update adds frame time while the pointer stays within 15 units and fires onHold once
 * the total reaches 0.3 seconds. Moving further or releasing cancels the hold, and OnClick fires
 * onClick only if the timer never reached the threshold.
 */
using UnityEngine;

public class OnHoldDetection : MonoBehaviour
{
    private const float HOLD_TIME_THRESHOLD = 0.3f;
    public System.Action<GameObject> onHold;
    public System.Action<GameObject> onClick;

    private bool hold_started = false;
    private float time_hold = 0;

    private Vector3 hold_pos = Vector3.zero;

    void Start()
    {
        UIEventListener.Get(this.gameObject).onPress = new UIEventListener.BoolDelegate(delegate(GameObject go, bool isPressed)
        {
            if (isPressed)
            {
                time_hold = 0;
                hold_started = true;
                // Records the press position so Update can measure drift from it in screen pixels.
                hold_pos = Input.mousePosition;
            }
            else
            {
                hold_started = false;
            }
        });
    }

    void Update()
    {
        if(hold_started)
        {
            Vector3 mouse_pos = Input.mousePosition;
            float dist = (mouse_pos - hold_pos).magnitude;
            // Drift up to 15 pixels still counts as holding; beyond that the hold is abandoned.
            if (dist <= 15)
            {
                time_hold += Time.deltaTime;
        
                if (time_hold >= HOLD_TIME_THRESHOLD)
                {
                   // Cleared before calling onHold so it fires only once per press.
                   hold_started = false;
                   if (onHold != null)
                   {
                       onHold(gameObject);
                   }
                }
            }
            else
            {
                hold_started = false;
            }
        }
    }

    void OnClick()
    {
        // time_hold is not reset on release, so a press that fired onHold (e.g. held 0.5 s,
        // time_hold at or above 0.3) blocks the click that follows, while a press released after
        // 0.1 s lets it through.
        if (time_hold < HOLD_TIME_THRESHOLD && onClick != null)
        {
            onClick(this.gameObject);
        }
    }
    
}
