/*
 * Shows one team slot, either a monster texture or the empty frame, and remembers which monster
 * fills it. Its Start calls ClickEventListener with itself, if that is set by then, so the owner
 * can attach the slot's click handling.
 */
using UnityEngine;

public class DojoMonsterAvatarControl : MonoBehaviour
{
    public GameObject imageFrame;
    public GameObject imageMonster;
    public UISprite bgFrame;
    public UITexture monsterImage;

    public  int monsterId = -1;
    public string userMonsterId = string.Empty;

    public SelectElement ClickEventListener;
    public delegate void SelectElement(DojoMonsterAvatarControl go);


    public void EnableImage(Texture texture)
    {
        imageMonster.SetActive(true);
        imageFrame.SetActive(false);

        this.monsterImage.mainTexture= texture;
    }

    public void DisableImage()
    {
        // Resetting userMonsterId to empty makes the owner's click handler ignore this slot.
        monsterId = -1;
        userMonsterId = string.Empty;
        imageMonster.SetActive(false);
        imageFrame.SetActive(true);
    }

    // Use this for initialization
    void Start()
    {
        if (ClickEventListener != null)
        {
            ClickEventListener(this);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
