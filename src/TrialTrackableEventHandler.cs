/*
 * Links marker tracking to the trial: when tracking starts it moves the controller's object to the
 * origin and starts the trial, and when tracking ends it resets the trial.
 */
using UnityEngine;

/// <summary>
/// A custom handler that implements the ITrackableEventHandler interface.
/// </summary>
public class TrialTrackableEventHandler : BaseTrackableEventHandler
{
	public TrialController controller
	{
		get { return _controller as TrialController; } 
		set { _controller = value; }
	}
    protected override void StartedTracking()
    {
		if (controller != null) {
			GameObject gameObject = controller.gameObject;
			if (gameObject) {
				gameObject.transform.position =  Vector3.zero;
			}
			controller.TrialStart ();
		}				
    }

    protected override void EndedTracking()
    {
		if (controller != null) {
			controller.TrialReset ();
		}		
    }
}
