/*
 * Sends one Google Analytics hit each time the object is enabled: an event whose category is
 * category and whose action is gaTitle when isEvent is set, otherwise a screen view named gaTitle.
 */
using UnityEngine;

public class gaManager : MonoBehaviour {
    [SerializeField]
    private bool isEvent = false;
    [SerializeField]
	private string gaTitle = string.Empty;
    [SerializeField]
	private string category = string.Empty;

	void Start () {

	}

	void OnEnable () {
        if (isEvent)
        {
            GoogleAnalyticsV3.getInstance().LogEvent(new EventHitBuilder().SetEventCategory(category).SetEventAction(gaTitle));

        }
        else {
            GoogleAnalyticsV3.getInstance().LogScreen(gaTitle);
        }
	}
	
	void Update () {

	}
}
