/*
 * Reacts to a tracked marker for the search screen: when tracking starts it logs an analytics
 * event, moves the controller's object to the origin and opens the search view, and when tracking
 * ends it hides the view and resets the search.
 */
using UnityEngine;

/// <summary>
/// A custom handler that implements the ITrackableEventHandler interface.
/// </summary>
public class SearchTrackableEventHandler : BaseTrackableEventHandler
{
	public SearchController controller
	{
		get { return _controller as SearchController; } 
		set { _controller = value; }
	}
    #region PROTECTED_METHODS

    protected override void StartedTracking()
    {
		if (controller != null) {
			GoogleAnalyticsV3.getInstance ().LogEvent (new EventHitBuilder ()
				.SetEventCategory ("Display")
				.SetEventAction ("/catch/marker"));
			GameObject gameObject = controller.gameObject;
			if (gameObject) {
				gameObject.transform.position =  Vector3.zero;
			}
			GameObject searchUIObject = controller.searchView;
			// SearchStart runs only when the view was inactive, so repeated tracking starts while
			// the view is open do not restart the search.
			if (searchUIObject && !searchUIObject.activeSelf) {
				searchUIObject.SetActive (true);
				controller.SearchStart ();
			}
		}
    }

    protected override void EndedTracking()
    {
		if (controller != null) {
			GameObject searchUIObject = controller.searchView;
			searchUIObject.SetActive(false);
			controller.ResetSearch ();
		}				
    }

    #endregion // PROTECTED_METHODS
}
