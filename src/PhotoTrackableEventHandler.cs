/*
 * Specialises the base handler for a PhotoController: tracking start logs an analytics event,
 * moves the controller to the world origin and, if the photo view is hidden, shows it and calls
 * PhotoStart; tracking end hides it and calls PhotoReset.
 */
using UnityEngine;

public class PhotoTrackableEventHandler : BaseTrackableEventHandler {

	public PhotoController controller{
		get{
			return _controller as PhotoController;
		}
		set{
			_controller = value;
		}
	}
	
	protected override void StartedTracking() {
		if (controller != null)
		{
			GoogleAnalyticsV3.getInstance ().LogEvent (new EventHitBuilder ().SetEventCategory ("Display").SetEventAction ("/photo/marker"));
			GameObject photo = controller.gameObject;
			if (photo) {
                photo.transform.position = new Vector3 (0.0f, 0.0f, 0.0f);
			}
			GameObject photoView = controller.photoView;
			if (photoView && photoView.activeSelf == false) {
				photoView.SetActive (true);
				controller.PhotoStart ();
			}
		}
	}
	
	protected override void EndedTracking() {
		if (controller != null) {
			GameObject photoView = controller.photoView;
			photoView.SetActive (false);
			controller.PhotoReset ();
		}
	}
}
