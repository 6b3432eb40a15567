/*
 * Passes the string given to Complate on to Callback, when one is set.
 */
using System;
using UnityEngine;

public class AnimCallback : MonoBehaviour
{
    public Action<string> Callback { get; set; }

    public void Complate(string s)
    {
        if (Callback != null)
        {
            Callback(s);
        }
    }
}
