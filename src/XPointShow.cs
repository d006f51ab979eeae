/*
 * Callback delegate that gets a GameObject together with an integer index.
 */
using UnityEngine;

public delegate void OnGridOfPumpkin_IndexDelegate(GameObject go, int index);
