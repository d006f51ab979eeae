/*
 * Wires the collection screen's buttons and logs an analytics event on start: back plays the tap
 * sound, shows the loading spinner and switches to LodgeState, and help opens the lodge collection
 * help.
 */
using UnityEngine;

public class CollectionController : GUIController {
    public CollectionSelectMonserController collectionSelectMonserController;
    public UIButton buttonBack;
    public UIButton buttonHelp;
    public GameObject buttonSort;
    
    private void Start() {
        UIEventListener.Get (buttonBack.gameObject).onClick += delegate(GameObject go) {
            SoundManager.Instance.Play (SoundManager.Instance.ButtonTap);
            ViewsManager.Instance.ShowLoadingSpiner(true, true);
            State.setState (LodgeState.Instance, null);
        };
        
        UIEventListener.Get (buttonHelp.gameObject).onClick += delegate(GameObject go) {
            GUIHelper.ShowHelp (DevelopmentSettings.HELP_LODGE_COLLECTION);
        };

		TrackEvent.Intance.LogEvent ("collection", AnalyticPositionConstant.COLLECTION, null, null);
    }
}
