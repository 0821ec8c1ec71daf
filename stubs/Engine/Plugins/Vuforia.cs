// Stand-in for the marker-tracking SDK's Unity API: datasets read from the
// dataset XML (<ImageTarget name="...">, the .dat beside it must exist), an object tracker whose
// activated datasets get one GameObject with a TrackableBehaviour per target, and the camera's
// part, TrackableBehaviour.OnTrackerUpdate(status), which the host calls when a printed marker is
// seen or lost. TrackerManager.Reset() forgets trackers and datasets (engine reset).
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Vuforia
{
	public static class VuforiaUnity
	{
		public enum StorageType { STORAGE_ABSOLUTE }
	}

	public static class VuforiaRuntimeUtilities
	{
		/// <summary>
		/// Always returns true in this stub; Vuforia's own method reports whether Vuforia is
		/// enabled for the project.
		/// </summary>
		public static bool IsVuforiaEnabled() { return true; }
	}

	public class VuforiaBehaviour : MonoBehaviour { }

	public interface ITrackableEventHandler
	{
		void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
	}

	public class Trackable
	{
		public string Name { get; internal set; }
	}

	public class TrackableBehaviour : MonoBehaviour
	{
		public enum Status { NOT_FOUND = -1, UNKNOWN, DETECTED = 2, TRACKED, EXTENDED_TRACKED }

		readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();
		public Trackable Trackable { get; internal set; }
		public string TrackableName { get { return Trackable != null ? Trackable.Name : name; } }
		public Status CurrentStatus { get; private set; } = Status.UNKNOWN;

		public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
		{
			handlers.Add(handler);
			handler.OnTrackableStateChanged(Status.UNKNOWN, CurrentStatus);
		}

		public void OnTrackerUpdate(Status newStatus)
		{
			// A stopped tracker (camera stopped) finds nothing.
			if (newStatus >= Status.DETECTED && !TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive) return;
			Status prev = CurrentStatus;
			CurrentStatus = newStatus;
			if (prev == newStatus) return;
			foreach (var h in handlers.ToArray()) h.OnTrackableStateChanged(prev, newStatus);
		}
	}

	public class DataSet
	{
		readonly List<Trackable> trackables = new List<Trackable>();
		public string Path { get; private set; }

		public bool Load(string path, VuforiaUnity.StorageType storageType)
		{
			if (storageType != VuforiaUnity.StorageType.STORAGE_ABSOLUTE) path = System.IO.Path.Combine(Application.persistentDataPath, path);
			if (!File.Exists(path) || !File.Exists(System.IO.Path.ChangeExtension(path, ".dat"))) return false;
			var found = new List<Trackable>();
			// Only the name attribute of each ImageTarget element is taken from the XML. The .dat
			// file is only checked for existence, whereas Vuforia reads the target data from it.
			foreach (Match m in Regex.Matches(File.ReadAllText(path), "<ImageTarget\\b[^>]*?\\bname\\s*=\\s*\"([^\"]*)\""))
				found.Add(new Trackable { Name = m.Groups[1].Value });
			if (found.Count == 0) return false;
			trackables.Clear();
			trackables.AddRange(found);
			Path = path;
			return true;
		}

		public bool Contains(Trackable trackable) { return trackable != null && trackables.Contains(trackable); }
		public IEnumerable<Trackable> GetTrackables() { return trackables; }
		public override string ToString() { return Path; }
	}

	public abstract class Tracker
	{
		public bool IsActive { get; protected set; }
	}

	public class ObjectTracker : Tracker
	{
		readonly List<DataSet> dataSets = new List<DataSet>();
		readonly Dictionary<DataSet, List<GameObject>> active = new Dictionary<DataSet, List<GameObject>>();

		public DataSet CreateDataSet()
		{
			var d = new DataSet();
			dataSets.Add(d);
			return d;
		}
		public IEnumerable<DataSet> GetDataSets() { return dataSets; }
		public IEnumerable<DataSet> GetActiveDataSets() { return active.Keys; }

		public bool ActivateDataSet(DataSet dataSet)
		{
			if (dataSet == null || dataSet.Path == null) return false;
			if (active.ContainsKey(dataSet)) return true;
			var objects = new List<GameObject>();
			foreach (Trackable t in dataSet.GetTrackables())
			{
				var go = new GameObject(t.Name);
				var tb = go.AddComponent<TrackableBehaviour>();
				tb.Trackable = t;
				TrackerManager.Instance.GetStateManager().behaviours.Add(tb);
				objects.Add(go);
			}
			active[dataSet] = objects;
			return true;
		}

		public bool DeactivateDataSet(DataSet dataSet)
		{
			List<GameObject> objects;
			if (dataSet == null || !active.TryGetValue(dataSet, out objects)) return false;
			active.Remove(dataSet);
			foreach (GameObject go in objects)
			{
				TrackerManager.Instance.GetStateManager().behaviours.RemoveAll(b => !b || b.gameObject == go);
				if (go) Object.Destroy(go);
			}
			return true;
		}

		public bool Start() { IsActive = true; return true; }
		public void Stop() { IsActive = false; }
	}

	public class StateManager
	{
		internal readonly List<TrackableBehaviour> behaviours = new List<TrackableBehaviour>();
		public IEnumerable<TrackableBehaviour> GetTrackableBehaviours() { return behaviours.FindAll(b => b); }
	}

	public class TrackerManager
	{
		static TrackerManager instance;
		public static TrackerManager Instance { get { return instance ?? (instance = new TrackerManager()); } }
		public static void Reset() { instance = null; }

		readonly ObjectTracker objectTracker = new ObjectTracker();
		readonly StateManager stateManager = new StateManager();

		public T GetTracker<T>() where T : Tracker { return objectTracker as T; }
		public StateManager GetStateManager() { return stateManager; }
	}
}
