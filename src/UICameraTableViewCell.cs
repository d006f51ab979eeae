/*
 * Declares a cell camera type that adds no members to UIDragCamera.
 */
using UnityEngine;

public class UICameraTableViewCell : UIDragCamera
{
}
