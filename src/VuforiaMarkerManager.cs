/*
 * Keeps Vuforia's marker dataset (Main.dat and Main.xml) current under persistentDataPath/marker
 * and activates it. DownloadMarker compares each file's stored version with the campaign data,
 * downloading a file when it is older or missing and otherwise marking it ready. The static
 * completion flags are shared between the two downloads and LoadMarker, which waits for both.
 * LoadMarker then loads the XML into a dataset and activates it, and handlers are attached to its
 * trackables. isLoadEnd becomes true at the end whether or not the load succeeded.
 */
using UnityEngine;
using Vuforia;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class VuforiaMarkerManager : MonoBehaviour
{
	public delegate void DownloadCompleteCallback(byte[] data);

	/// <summary>
	/// Static, so every instance sees the same download state. DownloadMarker resets both flags
	/// before starting.
	/// </summary>
	private static bool isDatLoad;

	private static bool isXmlLoad;

	private DataSet mDataset;

	[SerializeField]
	private GameObject vuforiaRoot;

	/// <summary>
	/// Set false when a download cycle starts and true after LoadMarker ends, including when the
	/// dataset failed to load.
	/// </summary>
	public bool isLoadEnd;

	private static VuforiaMarkerManager.DownloadCompleteCallback onDatDownloaded;

	private static VuforiaMarkerManager.DownloadCompleteCallback onXmlDownloaded;

	private void OnEnable()
	{
		if (!Directory.Exists(Application.persistentDataPath + "/marker"))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/marker");
		}
	}

	public void DownloadMarker()
	{
		this.isLoadEnd = false;
		VuforiaMarkerManager.isDatLoad = false;
		VuforiaMarkerManager.isXmlLoad = false;
		string url = Singleton<PlayerData>.Instance.getCampainData("marker_data_url") as string;
		// The campaign value is a boxed long, so it must be unboxed to long before narrowing. A
		// direct int cast would throw InvalidCastException.
		int version = (int)(long)Singleton<PlayerData>.Instance.getCampainData("marker_data_version");
		// Downloads when the stored version is lower or the file is missing. A stored 2 against a
		// campaign 3 triggers a download, and a missing key counts as 0.
		if (PlayerPrefs.GetInt("markerDataVersion", 0) < version || !File.Exists(Application.persistentDataPath + "/marker/Main.dat"))
		{
			// The callbacks are cached in static fields and built once, so every instance shares
			// the same write target. A failed download hands on null: the file and its stored
			// version stay as they were, so the next run downloads again.
			if (VuforiaMarkerManager.onDatDownloaded == null)
			{
				VuforiaMarkerManager.onDatDownloaded = (byte[] data) => {
					Debug.Log("marker finished");
					if (data != null)
					{
						File.WriteAllBytes(string.Concat(Application.persistentDataPath, "/marker/Main.dat"), data);
						PlayerPrefs.SetInt("markerDataVersion", (int)(long)Singleton<PlayerData>.Instance.getCampainData("marker_data_version"));
					}
					isDatLoad = true;
				};
			}
			base.StartCoroutine(this.DownloadMarkerData(url, VuforiaMarkerManager.onDatDownloaded));
		}
		else
		{
			UnityEngine.Debug.Log("already dat downloading");
			// Nothing to download, so the flag is set at once to let LoadMarker proceed.
			VuforiaMarkerManager.isDatLoad = true;
		}
		url = Singleton<PlayerData>.Instance.getCampainData("marker_xml_url") as string;
		version = (int)(long)Singleton<PlayerData>.Instance.getCampainData("marker_xml_version");
		if (PlayerPrefs.GetInt("markerXmlVersion", 0) < version || !File.Exists(Application.persistentDataPath + "/marker/Main.xml"))
		{
			if (VuforiaMarkerManager.onXmlDownloaded == null)
			{
				VuforiaMarkerManager.onXmlDownloaded = (byte[] data) => {
					Debug.Log("xml finished");
					if (data != null)
					{
						File.WriteAllBytes(string.Concat(Application.persistentDataPath, "/marker/Main.xml"), data);
						PlayerPrefs.SetInt("markerXmlVersion", (int)(long)Singleton<PlayerData>.Instance.getCampainData("marker_xml_version"));
					}
					isXmlLoad = true;
				};
			}
			base.StartCoroutine(this.DownloadMarkerData(url, VuforiaMarkerManager.onXmlDownloaded));
		}
		else
		{
			UnityEngine.Debug.Log("already xml downloading");
			VuforiaMarkerManager.isXmlLoad = true;
		}
		// LoadMarker waits for both flags; a failed download sets its flag too, and the files
		// already on disk are loaded.
		base.StartCoroutine(this.LoadMarker());
	}

	private IEnumerator DownloadMarkerData(string url, VuforiaMarkerManager.DownloadCompleteCallback callback)
	{
		using (WWW www = new WWW(url))
		{
			yield return www;
			int code = 0;
			// The status line is split on spaces and its second token parsed, so "HTTP/1.1 200 OK"
			// gives 200.
			if (www.responseHeaders.ContainsKey("STATUS"))
			{
				string status = www.responseHeaders["STATUS"];
				string[] arr = status.Split(' ');
				int.TryParse(arr[1], out code);
			}
			// On any WWW error the callback receives null instead of the body.
			if (!string.IsNullOrEmpty(www.error))
			{
				UnityEngine.Debug.Log(string.Concat("WWW error : ", www.error));
				callback(null);
			}
			else
			{
				callback(www.bytes);
			}
		}
		yield return null;
	}

	private IEnumerator LoadMarker()
	{
		// Polls once per frame until both files are marked ready.
		while (!VuforiaMarkerManager.isDatLoad || !VuforiaMarkerManager.isXmlLoad)
		{
			yield return null;
		}
		string externalPath = Application.persistentDataPath + "/marker/Main.xml";
		// The dataset is created once per instance and reused on later runs.
		if (this.mDataset == null)
		{
			ObjectTracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
			this.mDataset = objectTracker.CreateDataSet();
		}
		yield return null;
		// The XML is loaded by absolute path, and Vuforia reads the matching .dat beside it.
		if (!this.mDataset.Load(externalPath, VuforiaUnity.StorageType.STORAGE_ABSOLUTE))
		{
			Debug.LogError("Failed to load dataset!");
		}
		else
		{
			this.ActivateDataSet("Main.xml");
		}
		this.isLoadEnd = true;
		yield return null;
	}

	/// <summary>
	/// For each trackable belonging to the dataset, renames its object to the trackable name, adds
	/// the matching event handler, moves it under vuforiaRoot, and activates it.
	/// </summary>
	private void AttachContentToTrackables(DataSet dataSet)
	{
		IEnumerable<TrackableBehaviour> trackableBehaviours = TrackerManager.Instance.GetStateManager().GetTrackableBehaviours();
		foreach (TrackableBehaviour trackableBehaviour in trackableBehaviours)
		{
			if (!dataSet.Contains(trackableBehaviour.Trackable))
			{
				continue;
			}
			Debug.Log(string.Concat(trackableBehaviour.TrackableName, " is loading"));
			GameObject gameObject = trackableBehaviour.gameObject;
			string trackableName = trackableBehaviour.TrackableName;
			gameObject.name = trackableName;
			this.SetComponentTrackableEventHandler(trackableName, ref gameObject);
			gameObject.transform.SetParent(this.vuforiaRoot.transform);
			trackableBehaviour.gameObject.active = true;
		}
	}

	private void SetComponentTrackableEventHandler(string name, ref GameObject go)
	{
		// The first matching substring wins, checked in the order search, copi, photo, trial. A
		// "photo" marker gets a handler only when photoType is MODEL_3D or MOVIE. Names matching
		// none get no handler.
		if (name.IndexOf("search") != -1)
		{
			go.AddComponent<SearchTrackableEventHandler>();
		}
		else if (name.IndexOf("copi") != -1)
		{
			go.AddComponent<CopiTrackableEventHandler>();
		}
		else if (name.IndexOf("photo") != -1)
		{
			if (Singleton<PlayerData>.Instance.photoType == (int)PlayerData.PHOTO_TYPE.MODEL_3D)
			{
				go.AddComponent<PhotoTrackableEventHandler>();
			}
			else if (Singleton<PlayerData>.Instance.photoType == (int)PlayerData.PHOTO_TYPE.MOVIE)
			{
				go.AddComponent<MovieTrackableEventHandler>();
			}
		}
		else if (name.IndexOf("trial") != -1)
		{
			go.AddComponent<TrialTrackableEventHandler>();
		}
	}

	private void ActivateDataSet(string datasetPath)
	{
		ObjectTracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
		IEnumerable<DataSet> dataSets = objectTracker.GetDataSets();
		IEnumerable<DataSet> activeDataSets = objectTracker.GetActiveDataSets();
		// The active sets are copied to a list first, so deactivating does not change the
		// collection being looped over.
		List<DataSet> activeDataSetList = new List<DataSet>();
		activeDataSetList.AddRange(activeDataSets);
		foreach (DataSet dataSet in activeDataSetList)
		{
			UnityEngine.Debug.Log(string.Concat("DeactivatedDataSetName: ", dataSet.Path));
			objectTracker.DeactivateDataSet(dataSet);
		}
		// The tracker is stopped while datasets are swapped and restarted after the matching ones
		// are activated.
		objectTracker.Stop();
		foreach (DataSet dataSet in dataSets)
		{
			// Matches by substring of the dataset path, so every loaded dataset whose path
			// contains "Main.xml" is activated.
			if (!dataSet.Path.Contains(datasetPath))
			{
				continue;
			}
			UnityEngine.Debug.Log(string.Concat("ActivatedDataSetName: ", dataSet.ToString()));
			objectTracker.ActivateDataSet(dataSet);
			this.AttachContentToTrackables(dataSet);
		}
		objectTracker.Start();
	}
}
