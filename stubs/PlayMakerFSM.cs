// Stand-in for PlayMaker's PlayMakerFSM: the state machines that answer these events are scene data, which is not
// written, so it only prints and keeps each event that it receives, with its object's name.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour {

    public readonly List<string> receivedEvents = new List<string>();

    public void SendEvent(string eventName) {
        receivedEvents.Add(eventName);
        Console.WriteLine(name + " FSM event: " + eventName);
    }
}
