/*
 * Specialises the base handler for a MovieController: tracking start logs an analytics event,
 * moves the controller to the world origin and, if its movie view is hidden, shows it and calls
 * MovieStart; tracking end hides the view and calls MovieReset.
 */
using UnityEngine;

public class MovieTrackableEventHandler : BaseTrackableEventHandler {
    public MovieController controller{
        get{
            return _controller as MovieController;
        }
        set{
            _controller = value;
        }
    }
	
	protected override void StartedTracking() {
		if (controller != null)
		{
			GoogleAnalyticsV3.getInstance ().LogEvent (new EventHitBuilder ().SetEventCategory ("Display").SetEventAction ("/photo/marker"));
			GameObject movie = controller.gameObject;
			if (movie) {
				movie.transform.position = new Vector3 (0.0f, 0.0f, 0.0f);
			}
			GameObject movieView = controller.movieView;
			if (movieView && movieView.activeSelf == false) {
				movieView.SetActive (true);
				controller.MovieStart ();
			}
		}
	}
	
	protected override void EndedTracking() {
		if (controller != null) {
			GameObject movieView = controller.movieView;
			movieView.SetActive (false);
			controller.MovieReset ();
		}
	}
}
