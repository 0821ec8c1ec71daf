/*
 * Declares WaitMarkerState, a BaseState subclass whose constructor adds nothing to base
 * construction.
 */
using MiniJSON;
using UnityEngine;

internal class WaitMarkerState : BaseState
{
    public WaitMarkerState()
    {

    }
}
