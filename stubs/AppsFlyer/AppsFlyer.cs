// Stand-in for the AppsFlyer Unity plugin (legacy v4 API, global namespace): keeps its settings and records the
// events it is given.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static string DevKey { get; private set; }
    public static string AppId { get; private set; }
    /// <summary>The GameObject named at init, which receives the callbacks; null until init.</summary>
    public static string CallbackObjectName { get; private set; }
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static void setAppsFlyerKey(string key) => DevKey = key;

    public static void setAppID(string appId) => AppId = appId;

    public static void init(string devKey, string callbackObjectName)
    {
        DevKey = devKey;
        CallbackObjectName = callbackObjectName;
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) =>
        Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, eventValues));
}
