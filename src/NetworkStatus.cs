/*
 * Tracks connectivity with a small state machine that Update advances each frame and the
 * PingServer coroutine drives. PingServer sets NetWaitPing, waits for a Unity Ping to finish,
 * stores its time under NetPingResponse, then restarts itself three seconds later. Update turns
 * lost reachability or a ping older than PING_TIMEOUT into NetOff, which shows the offline label
 * and starts a new ping. Replies slower than PING_LOW are counted to decide when to show the
 * low-network warning with its OK button.
 */
using UnityEngine;
using System.Collections;

public class NetworkStatus : MonoBehaviour 
{
	public UILabel labelNetworkOff;
	public UILabel labelNetworkLow;
	public UIButton buttonOK;
	
	public string serverIP = "74.125.224.72";
	
	public enum NetStatus
	{
		NetOff,
		NetWaitPing,
		NetPingResponse,
		NetConnected
	}
	
	/// <summary>
	/// Set when each ping starts; Update measures the timeout from this moment.
	/// </summary>
	private System.DateTime lastPingTime;
	private static int PING_TIMEOUT = 4000;
	private static int PING_LOW = 1000;
	private static int MAX_BAD_COUNTER = 10;
	private static int MAX_TRACK_BAD_COUNTER = 15;
	
	private int lastPing = PING_LOW;
	private int badNetworkCounter = 0;
	/// <summary>
	/// -1 means no slow-reply window is open; otherwise it counts replies since the first slow one.
	/// </summary>
	private int trackBadNetworkCounter = -1;
	
	private NetStatus netStatus;
	
	// Use this for initialization
	void Start () {
		HideWarningUI();
		if ((Application.internetReachability == NetworkReachability.NotReachable))
		{
			netStatus = NetStatus.NetOff;
		}
		else
		{
			netStatus = NetStatus.NetConnected;
			StartCoroutine("PingServer");
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		switch(netStatus)
		{
		case NetStatus.NetOff:
			ShowNetworkWarningOff();
			// PingServer sets NetWaitPing before its first yield, so this branch runs once per
			// loss rather than every frame.
			StartCoroutine("PingServer");
			break;
		case NetStatus.NetWaitPing:
			if ((Application.internetReachability == NetworkReachability.NotReachable))
			{
				netStatus = NetStatus.NetOff;
				StopCoroutine("PingServer");
			}
			else
			{
				System.TimeSpan pingTime = System.DateTime.Now - lastPingTime;
				if (pingTime.TotalMilliseconds >= PING_TIMEOUT)
				{
					Debug.Log("PING TIME OUT");
					// ping timeout -> set status to net off
					netStatus = NetStatus.NetOff;
					StopCoroutine("PingServer");
				}
			}

			break;
		case NetStatus.NetPingResponse:
			Debug.Log("PING OK! #" + lastPing);
			netStatus = NetStatus.NetConnected;
			
			HideWarningUI();		
			
			// With limits 1000 ms, 10 and 15, ten slow replies within fifteen replies from the
			// first slow one show the low warning; otherwise the window closes and the slow count
			// resets.
			if ( lastPing >= PING_LOW)
			{
				if (trackBadNetworkCounter == -1)
				{
					trackBadNetworkCounter = 0;
				}
				badNetworkCounter++;
				
				if ( badNetworkCounter >= MAX_BAD_COUNTER)
				{
					trackBadNetworkCounter = -1;
					badNetworkCounter = 0;
					ShowNetworkWarningLow();
				}
			}
			
			if ( trackBadNetworkCounter >= 0)
			{
				trackBadNetworkCounter++;
				if ( trackBadNetworkCounter >= MAX_TRACK_BAD_COUNTER)
				{
					trackBadNetworkCounter = -1;
					badNetworkCounter = 0;				
				}
			}
			
			break;
		case NetStatus.NetConnected:
			if ((Application.internetReachability == NetworkReachability.NotReachable))
			{
				netStatus = NetStatus.NetOff;
			}
			break;
		}
	}
	
	IEnumerator PingServer()
	{
		netStatus = NetStatus.NetWaitPing;
		lastPingTime = System.DateTime.Now;
		// Counts as slow until a reply overwrites it with the measured time.
		lastPing = PING_LOW+1;
		Ping serverPing = new Ping(serverIP);
		
		while(!serverPing.isDone)
		{
			yield return null;
		}
		netStatus = NetStatus.NetPingResponse;
		lastPing = serverPing.time;
		yield return new WaitForSeconds(3);
		StartCoroutine("PingServer");
	}
	
	private void ShowNetworkWarningLow()
	{
		labelNetworkLow.gameObject.SetActive(true);
		buttonOK.gameObject.SetActive(true);
	}
	
	private void ShowNetworkWarningOff()
	{
		labelNetworkOff.gameObject.SetActive(true);
	}
	
	public void HideWarningUI()
	{
		labelNetworkLow.gameObject.SetActive(false);
		buttonOK.gameObject.SetActive(false);		
		labelNetworkOff.gameObject.SetActive(false);
	}
}
