/*
 * Initialises Facebook at Start and shows the log-in button only until a log-in succeeds; a
 * success stores the user id in static fields, which outlive this object and scene loads, and
 * hides the button.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class LogInGame : MonoBehaviour
{
    public static bool isLogged;
    public static string idFacebook;

    public GameObject buttonLogIn;

    void Start()
    {
        FB.Init();
        ShowUI();
    }

    public void ShowUI()
    {
        buttonLogIn.SetActive(!isLogged);
    }

    public void LogIn()
    {
        FB.LogInWithReadPermissions(new List<string>() { "public_profile" }, AuthCallback);
    }

    private void AuthCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            isLogged = true;
            idFacebook = AccessToken.CurrentAccessToken.UserId;
            ShowUI();
        }
    }
}
