/*
 * Restores full audio volume, waits two seconds, then loads the scene named in the static
 * levelname.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class loading : MonoBehaviour
{
    [NonSerialized]
    public static string levelname;

    public IEnumerator Start()
    {
        AudioListener.volume = 1;
        yield return new WaitForSeconds(2f);
        Application.LoadLevel(levelname);
    }

    public virtual void Main()
    {
    }
}
