/*
 * Keeps one shared record of the active game event and the player's current area, and uses both to
 * choose event API URL prefixes and news page keys. UpdateEventStatus stores the event and resets
 * the forced-area flag from its registration state. UpdateCurrentAreaId records the area and sets
 * that flag when area 1000 is entered. The results of the other members depend on which of these
 * two calls ran last.
 */
using UnityEngine;

public enum GameEventType
{
    /// <summary>
    /// Returned by GetCurrentEventType when no event is stored.
    /// </summary>
    None = -1,

    Halloween = 1,
    CandyHunting = 2
};

public class EventManager
{
    public const string API_PREFIX_CANDY_HUNTING = "/event/candy_hunting";

    private bool forcedToEventArea = false;


    private int currentAreaId = -1;

    private EventManager()
    {
    }

    private static EventManager _instance = new EventManager();
    public static EventManager Instance
    {
        get { return _instance; }
    }

    public bool IsRegisteredEvent
    {
        // Registration means event_status above zero. The setter does nothing while no event is
        // stored.
        get { return currentEvent != null && currentEvent.event_status > 0; }
        set
        {
            if (currentEvent != null)
            {
                currentEvent.event_status = value ? 1 : 0;
            }
        }
    }

    public bool HasEvent
    {
        get { return currentEvent != null; }
    }

    public bool IsInEventArea
    {
        // Area id 1000 marks the event area, the same value UpdateCurrentAreaId checks.
        get { return HasEvent && currentAreaId == 1000; }
    }

    public bool IsForcedToEventArea
    {
        set
        {
            forcedToEventArea = value;
        }
        get { return forcedToEventArea; }
    }

    private int numberOfNewsPage;

    public int NumberOfNewsPage
    {
        get { return numberOfNewsPage; }
        set { numberOfNewsPage = value; }
    }

    private string[] newsPages;
    public string[] NewsPages
    {
        get
        {
            // Built once and cached, so changing NumberOfNewsPage or the event later does not
            // rebuild it. With zero pages it stays null. For CandyHunting with 3 pages it holds
            // "2_1", "2_2", "2_3".
            if (newsPages == null && NumberOfNewsPage > 0)
            {
                newsPages = new string[NumberOfNewsPage];

                GameEventType type = GetCurrentEventType();
                string typeString = ((int)type).ToString();
                for (int i = 1; i <= NumberOfNewsPage; i++)
                {
                    newsPages[i - 1] = typeString + "_" + i.ToString();
                }
            }
            return newsPages;
        }
    }

    private GameEvent currentEvent;

    public GameEventType GetCurrentEventType()
    {
        GameEventType result = GameEventType.None;
        if (currentEvent != null)
        {
            // event_id is cast directly, so ids missing from the enum give unnamed values.
            result = (GameEventType)currentEvent.event_id;
        }

        return result;
    }

    public void UpdateCurrentAreaId(int areaId)
    {
        currentAreaId = areaId;
        if (currentAreaId == 1000)
        {
            // Leaving area 1000 does not clear the flag.
            IsForcedToEventArea = true;
        }
    }

    public string GetEventApiUrlPrefix(GameEventType type, bool checkIsInEventArea = true)
    {
        string urlPrefix = string.Empty;

        Debug.Log(string.Format("currentEvent: {0}, currentAreaId:{1}, GameEventType: {2}", currentEvent, currentAreaId, type.ToString()));
        if (HasEvent)
        {
            // A registered player outside the event area, with the check on, gets an empty prefix.
            // Only CandyHunting maps to a prefix, so Halloween always yields empty.
            if (IsInEventArea ||
                !IsRegisteredEvent ||
                !checkIsInEventArea)
            {
                switch (type)
                {
                    case GameEventType.CandyHunting:
                        urlPrefix = API_PREFIX_CANDY_HUNTING;
                        break;
                    default:
                        break;
                }
            }
        }

        Debug.Log("prefix: " + urlPrefix);

        return urlPrefix;
    }

    public void UpdateEventStatus(GameEvent eventData)
    {
        currentEvent = eventData;
        // Calling this after UpdateCurrentAreaId overwrites any flag that area set, replacing it
        // with the registration state.
        IsForcedToEventArea = IsRegisteredEvent;
    }

    public bool IsEventInvalidWithErrorCode(int errorCode)
    {
        return errorCode == 10000;
    }
}
