using UnityEngine;

public class TestScrollGridsView : MonoBehaviour
{
	public ScrollGridsView scrollGridsView;
	// The scene's views manager: the scroller reads ViewsManager.Instance's scale.
	public ViewsManager viewsManager;

	// Use this for initialization
	void Start ()
	{
		// Fills the grid with 120 test items.
		scrollGridsView.Show(120);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
