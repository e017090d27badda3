/*
 * Shows up to four suppression markers on a unit and drops each newly added one into place with a
 * bounce. SetupSuppressionMarkers must run first, because the other methods index the arrays it
 * fills. AddSuppressionMarkers reserves free markers in pendingMarkers and starts a coroutine that
 * reveals them one at a time. OnEnable restarts the reveal for markers that are still pending, and
 * RemoveAllSuppressionMarkers clears both the pending list and the visible markers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class cGameUnitMarkers : MonoBehaviour {
    private const int MAX_MARKERS = 4;
    private GameObject[] SuppressedMarkers;
    /// <summary>
    /// Holds the resting local position of each marker, in the same slot order as
    /// SuppressedMarkers.
    /// </summary>
    private Vector3[] restPositions;
    /// <summary>
    /// Markers chosen for display whose reveal has not run yet; each one leaves this list at the
    /// moment it is shown.
    /// </summary>
    private List<GameObject> pendingMarkers = new List<GameObject>();
    

    private cGameUnit Unit {
        get {return gameObject.GetComponent<cGameUnit>(); }
     }

    private int currentlyDisplayedSuppressedMarkers {
        get {
            int num = 0;
            foreach (GameObject go in SuppressedMarkers) {
                if (go.activeSelf == true)
                    num++;
            }
            return num;
        }
    }

    private AudioSource audioSource {
        get { return GetComponent<AudioSource>(); }
    }

   
    // Use this for initialization
    void Start () {
    
    }

    /// <summary>
    /// A coroutine stops when its object is disabled and cannot start while the object is inactive,
    /// so still-pending markers are revealed here. A copy is passed because ShowNewMarkers removes
    /// entries from pendingMarkers while it iterates its argument.
    /// </summary>
    void OnEnable () {
        if (pendingMarkers.Count > 0)
            StartCoroutine(ShowNewMarkers(new List<GameObject>(pendingMarkers)));
    }

    /// <summary>
    /// If any of the four children is missing, this throws, because .gameObject is read from a null
    /// result.
    /// </summary>
    public void SetupSuppressionMarkers () {
        SuppressedMarkers = new GameObject[MAX_MARKERS];
        SuppressedMarkers[0] = transform.FindChild("MODEL_MARKER1").gameObject;
        SuppressedMarkers[1] = transform.FindChild("MODEL_MARKER2").gameObject;
        SuppressedMarkers[2] = transform.FindChild("MODEL_MARKER3").gameObject;
        SuppressedMarkers[3] = transform.FindChild("MODEL_MARKER4").gameObject;
        restPositions = new Vector3[MAX_MARKERS];
        for (int k = 0; k < MAX_MARKERS; k++)
            restPositions[k] = SuppressedMarkers[k].transform.localPosition;
        foreach (GameObject go in SuppressedMarkers)
            go.SetActive(false);
    }

    /// <summary>
    /// Reserves at most num markers that are both hidden and not already pending. For example, with
    /// three visible and num 2, only the fourth marker is added, and the extra request is dropped.
    /// </summary>
    public void AddSuppressionMarkers (int num) {
        if (num <= 0)
            return;
        List<GameObject> list = new List<GameObject>();
        int added = 0;
        for (int k = 0; k < MAX_MARKERS; k++) {
            if (SuppressedMarkers[k].activeSelf == false && !pendingMarkers.Contains(SuppressedMarkers[k])) {
                list.Add(SuppressedMarkers[k]);
                pendingMarkers.Add(SuppressedMarkers[k]);
                added++;
                if (added == num)
                    break;
            }
        }
        StartCoroutine(ShowNewMarkers(list));
    }

    public void RemoveAllSuppressionMarkers () {
        pendingMarkers.Clear();
        for (int k = 0; k < MAX_MARKERS; k++)
            SuppressedMarkers[k].SetActive(false);
    }

    private IEnumerator ShowNewMarkers (List<GameObject> list) {
        foreach (GameObject go in list) { 
            pendingMarkers.Remove(go);
            // The resting position is looked up by the marker's slot, so the tween ends exactly at
            // that spot.
            Vector3 rest = restPositions[System.Array.IndexOf(SuppressedMarkers, go)];
            Vector3 pos = rest;
            pos.y += 30;
            go.SetActive(true);
            // Stopping any running tween and resetting to the resting position first means a
            // marker shown again mid-animation still starts 30 units above its resting spot.
            iTween.Stop(go);
            go.transform.localPosition = rest;
            iTween.MoveFrom(go, iTween.Hash(
                "position", pos,
                "time", 1.5f,
                "easetype", iTween.EaseType.easeOutBounce,
                "islocal", true));
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(0.2f);
    }

}
