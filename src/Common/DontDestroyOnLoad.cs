using System;
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
    

    // Use this for initialization
    void Awake()
    {
        // Runs in Awake so the object survives every later scene load.
        UnityEngine.Object.DontDestroyOnLoad(gameObject);
    }
}
