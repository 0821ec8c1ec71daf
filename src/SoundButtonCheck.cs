/*
 * Keeps the global sound on/off setting in PreviewLabs.PlayerPrefs under sound_volume and applies
 * it to AudioListener.volume. Start writes a default of 1.0 on first run, and sound counts as on
 * only when the stored value is exactly 1.0. ChangeSound flips the setting, saves it, logs the tap
 * and refreshes the button through LangPatch.SoundSW.
 */
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class SoundButtonCheck : MonoBehaviour {
	public Color onColor;
	public Color offColor;
	public AudioSource source;
	
	private bool isSound = true;

	void Start ()
	{
		if (!PlayerPrefs.HasKey("sound_volume")) {
			PlayerPrefs.SetFloat("sound_volume", 1.0f);
			PlayerPrefs.Flush();
		}
		isSound = (PlayerPrefs.HasKey("sound_volume") && PlayerPrefs.GetFloat("sound_volume") == 1.0f);
		AudioListener.volume = isSound ? 1.0f : 0.0f;
		setSoundButton();
		LangPatch.SoundSW(isSound);
	}

	void Update()
	{
	}

	public void ChangeSound()
    {
		isSound = !isSound;
		float volume = (isSound == false) ? 0.0f : 1.0f;

		string action = (isSound == false) ? "/sound_off" : "/sound_on";
		GoogleAnalyticsV3.getInstance().LogEvent(new EventHitBuilder().SetEventCategory("Tap").SetEventAction(action));

		PlayerPrefs.SetFloat("sound_volume", volume);
		PlayerPrefs.Flush();
		AudioListener.volume = volume;

		{
			if(isSound && source != null)
			{
				// The sample plays only when sound is switched on, after the listener volume is
				// already back at 1.
				source.Play();
			}
		}
		setSoundButton();
	}

	public void setSoundButton()
	{
		LangPatch.SoundSW(isSound);
	}
}
