/*
 * Runs a timetable downloaded as JSON at Start. It holds announcements that play an audio URL at a
 * set minute, and, for each info screen, a series of content JSON URLs that take turns. Start
 * builds DateTime values from the date fields, marks past announcements as triggered, sorts both
 * lists by time and loads the content currently due for each screen. Update then checks local time
 * each frame, plays announcements as they fall due and moves each screen on to its next content.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using CALMENO;

[Serializable] class AnnouncementEvent
{
    public int Year = 2021;
    public int Month;
    public int Day;
    public int Hour;
    public int Minute;
    public string AudioURL;
    /// <summary>
    /// Set by Start from the date fields rather than read from JSON, since JsonUtility does not
    /// serialize DateTime.
    /// </summary>
    public DateTime AnnouncementTime;
    /// <summary>
    /// True once played. It is also true from the start when the time had already passed at load,
    /// so past announcements never play.
    /// </summary>
    public bool AlreadyTriggered;
}
[Serializable] class InfoScreenTimedContent
{
    public int Year = 2021;
    public int Month;
    public int Day;
    public int Hour;
    public int Minute;
    public string ContentJSONURL;
    public DateTime ScreenTime;
}
[Serializable] class InfoStandEvents
{
    public string InfoScreenName;
    public InfoScreenTimedContent[] TimedContents;

    /// <summary>
    /// The content now on screen. A stand with no timed contents keeps -1, which equals Length - 1
    /// and so keeps Update from advancing it.
    /// </summary>
    public int CurrentActiveContentIndex = -1;
}
[Serializable] class FairEvents
{
    public AnnouncementEvent[] AnnouncementEvents;
    public InfoStandEvents[] InfoStandEventsArray;
}

public class FairEventSystem : MonoBehaviour
{
    [SerializeField] string EventsJSONURL = null;
    [SerializeField] InfoStandData[] InfoStands = null;
    [SerializeField] SimpleAudioClip AudioClipSettingsForAnnouncer = null;

    FairEvents _fairEvents = null;

    /// <summary>
    /// A failed request is only logged; _fairEvents stays null and Update does nothing.
    /// </summary>
    IEnumerator Start()
    {
        using UnityWebRequest www = UnityWebRequest.Get(EventsJSONURL);
        yield return www.SendWebRequest();
        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.Log(www.error);
        }
        else
        {
            try
            {
                var jsonContent = www.downloadHandler.text;
                _fairEvents = JsonUtility.FromJson<FairEvents>(jsonContent);

            }
            catch (Exception ex)
            {
                Debug.LogError("FairEventSystem tried to download and deserialize json, but got this exception: " + ex);
                yield break;
            }

            var currentTime = DateTime.Now;
            foreach (var ae in _fairEvents.AnnouncementEvents)
            {
                ae.AnnouncementTime = new DateTime(ae.Year, ae.Month, ae.Day, ae.Hour, ae.Minute, 0);
                ae.AlreadyTriggered = (ae.AnnouncementTime < currentTime);
            }
            // Sorting by time lets Update stop at the first pending announcement that is still in
            // the future.
            Array.Sort(_fairEvents.AnnouncementEvents, (e1, e2) => e1.AnnouncementTime.CompareTo(e2.AnnouncementTime));

            foreach(var info in _fairEvents.InfoStandEventsArray)
            {
                // Screens without timed content are skipped and never activated.
                if (info.TimedContents.Length > 0)
                {
                    foreach (var content in info.TimedContents)
                    {
                        content.ScreenTime = new DateTime(content.Year, content.Month, content.Day, content.Hour, content.Minute, 0);
                    }
                    Array.Sort(info.TimedContents, (c1, c2) => c1.ScreenTime.CompareTo(c2.ScreenTime));

                    // Picks the last content whose time has passed, and the first one if none has
                    // passed yet. With times 9:00, 11:00 and 13:00, noon gives index 1 and 8:00
                    // gives index 0.
                    var currentContentIndex = 0;
                    for(var i = 0; i < info.TimedContents.Length; ++i)
                    {
                        if (info.TimedContents[i].ScreenTime > currentTime) break;
                        else currentContentIndex = i;
                    }
                    info.CurrentActiveContentIndex = currentContentIndex;
                    StartCoroutine(ActivateInfoStandContent(info.InfoScreenName, info.TimedContents[currentContentIndex]));
                }
            }
        }

        yield break;
    }

    /// <summary>
    /// Only the first stand with a matching name is loaded, and the coroutine ends after its
    /// download. The not-found error is logged only when no name matched. A failed download is
    /// logged and SetInfoPageJsonContent is not called.
    /// </summary>
    IEnumerator ActivateInfoStandContent(string standType, InfoScreenTimedContent content)
    {
        Debug.Log("activating info stand content " + standType + " " + content.ContentJSONURL);
        for(var i = 0; i < InfoStands.Length; ++i)
        {
            if(InfoStands[i].Name == standType)
            {
                using UnityWebRequest www = UnityWebRequest.Get(content.ContentJSONURL);
                yield return www.SendWebRequest();
                if (www.result != UnityWebRequest.Result.Success)
                {
                    Debug.Log(www.error);
                }
                else
                {
                    var jsonContent = www.downloadHandler.text;
                    InfoStands[i].WorldObject.SetInfoPageJsonContent(jsonContent, content.ContentJSONURL);
                }
                yield break;
            }
        }
        Debug.LogError("info stand " + standType + " not found.");
    }

    /// <summary>
    /// Runs every frame once the timetable has loaded.
    /// </summary>
    void Update()
    {
        if (_fairEvents == null) return;
        var currentTime = DateTime.Now;

        for (var i = 0; i < _fairEvents.AnnouncementEvents.Length; ++i)
        {
            // Announcements already triggered are skipped. The first untriggered one still in the
            // future ends the loop, which relies on the sort in Start. Several announcements due
            // in the same frame all play.
            if (!_fairEvents.AnnouncementEvents[i].AlreadyTriggered)
            {
                if (_fairEvents.AnnouncementEvents[i].AnnouncementTime <= currentTime)
                {
                    _fairEvents.AnnouncementEvents[i].AlreadyTriggered = true;
                    SimpleAudioManager.PlayAudioURLWithClipSettings(_fairEvents.AnnouncementEvents[i].AudioURL, AudioClipSettingsForAnnouncer);
                }
                else break;
            }
        }
        for (var j = 0; j < _fairEvents.InfoStandEventsArray.Length; ++j)
        {
            var infoStandEvents = _fairEvents.InfoStandEventsArray[j];
            // Each stand moves at most one step per frame, and never past its last content. With
            // index 0 and contents due at 10:00 and 10:05, at 10:06 one frame moves to index 1 and
            // the next frame to index 2.
            if(infoStandEvents.CurrentActiveContentIndex != infoStandEvents.TimedContents.Length - 1 && infoStandEvents.TimedContents[infoStandEvents.CurrentActiveContentIndex+1].ScreenTime <= currentTime)
            {
                infoStandEvents.CurrentActiveContentIndex++;
                StartCoroutine(ActivateInfoStandContent(infoStandEvents.InfoScreenName, infoStandEvents.TimedContents[infoStandEvents.CurrentActiveContentIndex]));
            }
        }
    }
}
