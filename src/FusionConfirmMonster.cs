/*
 * Holds the yes and no buttons and the message label of a fusion confirmation dialog.
 */
using UnityEngine;

public class FusionConfirmMonster : MonoBehaviour
{
    public GameObject buttonConfirmYes;
    public GameObject buttonConfirmNo;
    public UILabel confirmMessage;
}
