using BestHTTP;
using MiniJSON;
using UnityEngine;
using Utils.Security;

internal class WaitMarkerState : BaseState
{
    /// <summary>
    /// The constructor adds no setup beyond what BaseState provides.
    /// </summary>
    public WaitMarkerState()
    {

    }
}
