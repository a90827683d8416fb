/*
 * A serializable user record with a username, an ID string and a capped log. AddLog removes the
 * oldest entry once there are more than 25, so the list holds at most 26.
 */
using Mirror;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Tamarin.FirebaseX;
using UI;
using UnityEngine;

[System.Serializable]
public class User
{
    public string username = "";
    public string uniqueID;
    public long lastSeenTime;

    public List<string> logs = new List<string>();

    public void AssignUniqueID()
    {
        this.uniqueID = UnityEngine.Random.Range(Int32.MinValue, Int32.MaxValue).ToString();
    }
    public void AddLog(string s)
    {
        if (this.logs.Count > 25)
        {
            this.logs.RemoveAt(0);
        }
        this.logs.Add(s);
    }
}
