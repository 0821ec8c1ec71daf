/*
 * Holds the result of a load and passes it to callers through callbacks. getData queues a callback
 * while the status is LOADING and calls it at once otherwise. Setting Status to any other value
 * calls every queued callback in order with the status and data, then empties the queue.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataContainer : MonoBehaviour {

    public delegate void callback(DATA_STATUS status, Dictionary<string, object> jsonData);
    private List<callback> callbacks = new List<callback>();
    public enum DATA_STATUS : int
    {
        SUCCESS,
        LOADING,
        ERROR_NETWORK,
        ERROR_OTHER,
    };

    private DATA_STATUS status = DATA_STATUS.LOADING;
    private Dictionary<string, object> jsonData;
    public DATA_STATUS Status
    {
        set
        {
            status = value;
            if (status != DATA_STATUS.LOADING)
            {
                if (callbacks != null)
                {
                    foreach (callback c in callbacks)
                    {
                        c(status, jsonData);
                    }
                    callbacks.Clear();
                }
            }
        }
    }
    public Dictionary<string, object> JsonData
    {
        // Set this before Status, since the Status setter passes the data held at that moment to
        // the waiting callbacks.
        set { jsonData = value; }
    }

    public void getData(callback c)
    {
        if (status == DATA_STATUS.LOADING)
        {
            //データ読み込み中
            callbacks.Add(c);
        }
        else
        {
            //コールバックリターン
            c(status, jsonData);
        }
    }
		// Use this for initialization
		void Start () {
	
		}
}
