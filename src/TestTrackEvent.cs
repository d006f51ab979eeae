/*
 * Test helper whose TestSendEvent builds three local string dictionaries, one holding "Hp" =
 * "100", and returns; TestLogEvent has no body, and the two private callbacks write a failure or
 * success message to the Unity console.
 */
using UnityEngine;
using System.Collections.Generic;

public class TestTrackEvent
{
    public TestTrackEvent()
    {
        
    }

    public void TestSendEvent(object data)
    {
        Dictionary<string, string> pam = new Dictionary<string, string>();
        pam.Add("Hp", "100");

        Dictionary<string, string> extraInfo = new Dictionary<string, string>();

        Dictionary<string, string> rankInfo = new Dictionary<string, string>();
    }

    public void TestLogEvent()
    {

    }


    private void OnLoadDataFailure(object error)
    {
        Debug.Log("OnLoadDataFailure: " + error.ToString());
    }

    private void OnLoadDataSuccess(object response)
    {
        Debug.Log("OnLoadDataSuccess: " + response.ToString());
    }
}
