// Stand-in for Google Analytics' Unity plugin: logs each screen and event it is given.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void LogScreen(string title) { Debug.Log("GA screen: " + title); }

    public void LogEvent(string category, string action, string label, long value)
    {
        Debug.Log("GA event: " + category + "/" + action + "/" + label + "/" + value);
    }
}
