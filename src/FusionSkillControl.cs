/*
 * A skill slot that toggles between an empty frame and a skill image, and DisableImage also clears
 * skillIndicator. On Start it invokes ClickEventListener once with itself, but only if a listener
 * was assigned before Start.
 */
using UnityEngine;

public class FusionSkillControl : MonoBehaviour
{
    // delegate select element
    public delegate void SelectElement(FusionSkillControl go);
    public GameObject imageFrame;
    public GameObject imageSkill;
    public UITexture skillImage;
    public Skill skillIndicator;
    public SelectElement ClickEventListener;


    public void EnableImage(Texture texture)
    {
        imageSkill.SetActive(true);
        imageFrame.SetActive(false);
        skillImage.mainTexture = texture;
    }

    public void DisableImage()
    {
        skillIndicator = null;
        imageSkill.SetActive(false);
        imageFrame.SetActive(true);
    }

    void Start()
    {
        if (ClickEventListener != null)
        {
            ClickEventListener(this);
        }
    }

    void Update()
    {
    }
}
