/*
 * Specialises the base handler for a CopiController: tracking start logs an analytics event, moves
 * the controller to the world origin and starts a hidden copi view; tracking end hides the view
 * and resets the controller.
 */
using UnityEngine;

public class CopiTrackableEventHandler : BaseTrackableEventHandler {
	private bool isFirst = true;
    public static float scaleRaito;
    private float scaleSize = 18.0f;

	public CopiController controller{
		get{
			// The as cast yields null when the stored controller is another type, so both hooks
			// then do nothing.
			return _controller as CopiController;
		}
		set{
			_controller = value;
		}
	}
	
	protected override void StartedTracking() {
		if(controller != null){
            GoogleAnalyticsV3.getInstance().LogEvent(new EventHitBuilder().SetEventCategory("Display").SetEventAction("/draw/marker"));
            GameObject copi = controller.gameObject;
            if (copi){
                copi.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
            }
			
			if(isFirst == true){
				isFirst = false;
			}
			
			GameObject copiView = controller.copiView;
			if (copiView && copiView.activeSelf == false) {
				copiView.SetActive(true);
				controller.CopiStart();
			}
		}
	}
	
	protected override void EndedTracking() {
		if(controller != null){
            GameObject copiView = controller.copiView;
			copiView.SetActive(false);
			controller.CopiReset();
		}
	}
}
