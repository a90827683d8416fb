/*
 * A singleton whose Awake sets ip to a fixed value chosen by the serialized context, so any ip set
 * in the inspector is overwritten.
 */
using UnityEngine;
using Tamarin.Common;
 
public class NetworkSettings : Singleton<NetworkSettings>
{    
    [Header("Settings")]
    public NetworkContext context;
    public string ip;

    public override void Awake() {
        if (this.context == NetworkContext.Local) {
            // default
            this.ip = "203.0.113.10";
        } else if (this.context == NetworkContext.Prod) {
            this.ip = "203.0.113.10";
        } else if (this.context == NetworkContext.Demo) {
            this.ip = "203.0.113.20";
        }
    }
}

public enum NetworkContext { Local, Prod, Demo }
