// Stand-in for Unity Ads (UnityEngine.Advertisements): ready once initialised; Show "plays" the advert at once
// and, where a result is asked for, reports it finished.
using System;

namespace UnityEngine.Advertisements;

public enum ShowResult { Failed, Skipped, Finished }

public class ShowOptions
{
    public Action<ShowResult> resultCallback;
}

public static class Advertisement
{
    public static bool isInitialized;
    public static void Initialize(string gameId) => isInitialized = true;
    public static bool IsReady(string placementId) => isInitialized;

    public static void Show(string placementId, ShowOptions showOptions = null)
    {
        Console.WriteLine("Advertisement " + placementId);
        showOptions?.resultCallback(ShowResult.Finished);
    }
}
