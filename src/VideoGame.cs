/*
 * Initialises adverts once with gameId and shows Menu's continue button only while the rewarded
 * advert is ready; it calls Menu.FinishVideo only when a rewarded view finishes, and skipped or
 * failed views do nothing.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class VideoGame : MonoBehaviour
{
    public string gameId;

    public void InitializeVideo()
    {
        if (!Advertisement.isInitialized)
        {
            Advertisement.Initialize(gameId);
        }
    }

    public void Loaded()
    {
        Menu.instance.buttonVideoContinue.SetActive(Advertisement.IsReady("rewardedVideo"));
    }

    public void ViewVideo()
    {
        Advertisement.Show("rewardedVideo", new ShowOptions { resultCallback = VideoResult });
    }

    private void VideoResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            Menu.instance.FinishVideo();
        }
    }
}
