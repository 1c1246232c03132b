/*
 * Holds the settings panel and the app's store address.
 */
using UnityEngine;

public class Setting : MonoBehaviour
{
    public GameObject panelSetting;

    public static string url = "market://details?id=" + Application.identifier;
}
