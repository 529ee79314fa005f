// Stand-in for the PlayMaker visual scripting component: a state machine that records the events broadcast to it.
using System.Collections.Generic;
using UnityEngine;

public class Fsm
{
    public readonly List<string> Events = new List<string>();
    public void BroadcastEvent(string fsmEventName)
    {
        Events.Add(fsmEventName);
        Debug.Log("[PlayMaker] " + fsmEventName);
    }
}

public class PlayMakerFSM : MonoBehaviour
{
    readonly Fsm fsm = new Fsm();
    public Fsm Fsm { get { return fsm; } }
}
