/*
 * Scene singleton holding start and end transforms paired by index.
 */
using UnityEngine;

public class Points : MonoBehaviour {


    public Transform[] endPoint, startPoint;

    public static Points instance;
    void Awake()
    {
        instance = this;
    }
}
