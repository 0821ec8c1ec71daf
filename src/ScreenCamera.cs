/*
 * Captures the screen to a timestamped PNG and moves it into a DCIM subfolder on Android external
 * storage. TakeScreenCapture runs start, stores restore and waits a frame; CaptureScreenShot then
 * writes the shot and starts WaitUntilFinishedWriting. That coroutine polls for the file and
 * rotates it through a Java plugin when needed. It then moves the file and asks
 * MediaScannerConnection to scan it. Finally it polls isFinished, which the scan listener sets,
 * before calling restore. The filename, orientation and restore callback sit in fields shared by
 * these steps.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class ScreenCamera : Singleton<ScreenCamera>
{
	public string objname = string.Empty;

	public bool isTakeScreenShot;

	private System.Action restoreCallback;

	IEnumerator coroutine;

	/// <summary>
	/// Set by DidImageWriteToAlbum when the media scan reports back; WaitUntilFinishedWriting polls
	/// it.
	/// </summary>
	private bool isFinished = false;

	/// <summary>
	/// Name relative to persistentDataPath; each capture replaces it with a timestamped name.
	/// </summary>
	private string temporaryScreenshotFilename = "src.png";	

	/// <summary>
	/// Orientation code kept for the rotation step in WaitUntilFinishedWriting.
	/// </summary>
	private int ori = 0;

	public IEnumerator TakeScreenCapture(System.Action start, System.Action restore, int orientation = 0)
	{
		Debug.Log("TakeScreenCapture name :" + objname);
		start();
		restoreCallback = restore;
		yield return null;

        isTakeScreenShot = true;
        isFinished = false;

		temporaryScreenshotFilename = GetScreenshotFilename ();
		CaptureScreenShot (orientation);
		yield return null;
	}

	string GetScreenshotFilename()
	{
		// Names have one-second resolution, so two captures in the same second produce the same
		// name.
		var format = "yyyy-MM-dd-HH-mm-ss";

		var dateText = System.DateTime.Now.ToString(format);

		return dateText + ".png";
	}

    void RestoreUI()
    {
    }

    void CaptureScreenShot(int orientation)
	{
        Debug.Log("CaptureScreenShot");

		ori = orientation;

        string  externStrageDirectoryPath = null;
        using (AndroidJavaClass environmentClass = new AndroidJavaClass("android.os.Environment"))
        {
			using (AndroidJavaObject externStrageDirectory = environmentClass.CallStatic<AndroidJavaObject> ("getExternalStorageDirectory")) {
				
				externStrageDirectoryPath = externStrageDirectory.Call<string> ("getPath");

			}

        }

        Debug.Log("before capture");

		// WaitUntilFinishedWriting looks for this file under persistentDataPath, through
		// TemporaryScreenshotPath.
		Application.CaptureScreenshot(temporaryScreenshotFilename);

        Debug.Log("after capture");

		coroutine = WaitUntilFinishedWriting (
			()=>{
				DidImageWriteToAlbum();
			}
		);

		StartCoroutine(coroutine);
	}

	string TemporaryScreenshotPath()
	{
		return Application.persistentDataPath + "/" + temporaryScreenshotFilename;
	}

    bool IsFinished()
    {
        return isFinished;
    }

    /// <summary>
    /// Maps codes 0 to 3 to 0, 180, -90 and 90 degrees. Any other code gives 0, which skips
    /// rotation.
    /// </summary>
    private int convertDigree(int orientation)
    {
        switch (orientation)
        {
            case 0:
                return 0;
            case 1:
                return 180;
            case 2:
                return -90;
            case 3:
                return 90;
        }

        return 0;
    }

	IEnumerator WaitUntilFinishedWriting(System.Action callback)
	{
		// The screenshot is written after this call returns, so the coroutine checks every half
		// second until the file exists. It has no time limit.
		while (!File.Exists (TemporaryScreenshotPath ())) {
            Debug.Log(">>>>> Temporary Screenshot have not been written yet.");
			yield return new WaitForSeconds (0.5f);
		}

        int dig = convertDigree(ori);
        // The plugin receives the directory, file name and angle, and runs only for a nonzero
        // angle.
        if (dig != 0)
        {
            using (AndroidJavaClass screenCamera = new AndroidJavaClass("com.nordedex.kidscamera.screencameraplugin.ScreenCamera"))
            {

                screenCamera.CallStatic("orientationAndroidPict",
                    Application.persistentDataPath,
                    temporaryScreenshotFilename,
                    dig);


            }
        }

        // Fallback value, replaced by getPath below.
        string externStrageDirectoryPath = "/storage/emulated/0";

        Debug.Log("directory check before");
        using (AndroidJavaClass environmentClass = new AndroidJavaClass("android.os.Environment"))
        {

            using (AndroidJavaObject externStrageDirectory = environmentClass.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
            {

                externStrageDirectoryPath = externStrageDirectory.Call<string>("getPath");

            }

        }

        Debug.Log("directory check after");

        string local_path = externStrageDirectoryPath + "/DCIM/NordedexCamera/";


        string path = externStrageDirectoryPath + "/DCIM/NordedexCamera/" + temporaryScreenshotFilename;
        Debug.Log("path check before");
        // If the target name is taken, the coroutine waits half a second and picks a fresh
        // timestamp name. It keeps going until the clock has moved to an unused second.
        while (File.Exists(path))
        {

            yield return new WaitForSeconds(0.5f);
            path = local_path + GetScreenshotFilename();

        }

        // File.Exists is false for a directory path, so CreateDirectory runs here; it does nothing
        // when the folder already exists.
        if (!File.Exists(local_path))
        {
            Directory.CreateDirectory(local_path);
        }

        Debug.Log("path check after");

        Debug.Log("Move before path:" + path + " TemporaryScreenshotPath():" + TemporaryScreenshotPath());
		
		File.Move(TemporaryScreenshotPath(), path);


        Debug.Log("Move after");

        using (AndroidJavaClass jcUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject joActivity = jcUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                using (AndroidJavaObject joContext = joActivity.Call<AndroidJavaObject>("getApplicationContext"))
                {
                    using (AndroidJavaClass jcMediaScannerConnection = new AndroidJavaClass("android.media.MediaScannerConnection"))
                    {
						// The listener wraps callback, which is DidImageWriteToAlbum, so the scan
						// result sets isFinished.
						ScanCompletedListener listener = new ScanCompletedListener(callback);

						Debug.Log("scan path=" + path);

						jcMediaScannerConnection.CallStatic(
							"scanFile",
							joContext,
							new string[]{path},
							new string[]{"image/png"},
							listener
						);
                    }
                }
            }
        }

        // Restore runs only after the scan callback fires, whether or not the scan succeeded.
        while (!IsFinished())
        {
            yield return new WaitForSeconds(0.5f);
        }

        restoreCallback();
    }

    /// <summary>
    /// Java proxy for OnScanCompletedListener. Android calls onScanCompleted by name, so it needs
    /// no C# caller.
    /// </summary>
    class ScanCompletedListener : AndroidJavaProxy
    {
		System.Action action;

        public ScanCompletedListener() : base("android.media.MediaScannerConnection$OnScanCompletedListener")
		{
		}

		public ScanCompletedListener(System.Action action) : base("android.media.MediaScannerConnection$OnScanCompletedListener")
		{
			this.action = action;
		}

        void onScanCompleted(string path, AndroidJavaObject uri)
        {
            // A null uri means the scan failed; action still runs in both cases.
            if (uri != null)
			{
                Debug.Log(">>>>> Image have been Written To Album Successfully.");
            }
			else
			{
                Debug.Log(">>>>> An Error Occured.");
			}
			action ();
        }
    }

    void DidImageWriteToAlbum()
	{
        isFinished = true;
    }
}
