/*
 * Callback delegates that get a URL with either a result or a fault object.
 */
using UnityEngine;

public delegate void ResultHandler(string url, object result);
public delegate void FaultHandler(string url, object fault);
