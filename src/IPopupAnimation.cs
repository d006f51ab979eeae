/*
 * Contract for popups that show or hide and report finishing through a UITweener.OnFinished
 * callback.
 */
using UnityEngine;

public interface IPopupAnimation {

    void Show(bool show);

    void setOnFinishedDelegate(UITweener.OnFinished callback);	
	
}
