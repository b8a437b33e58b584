/*
 * Posts the saved score to the ranking server and fetches ranking lists from it, each as a
 * coroutine on this component, after a network check that shows a message and stops when offline.
 * Fetch turns the JSON reply into RankingData values, saves the player's track record from it, and
 * passes the player's entry, the three lists and the total to whichever ranking screen is present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Talks to the ranking server: posts the player's score and fetches the lists for the ranking
/// screen that is shown.
/// </summary>
public class RankingController : MonoBehaviour
{
    /// <summary>
    /// Value the saved ranking point starts with and is set to when no runner exists; Send posts
    /// whatever value is saved.
    /// </summary>
    public const int ERROR_SCORE = -1;

    public void sendData()
    {
        if (IsOffline()) { return; }
        StartCoroutine(Send());
    }

    public void getData()
    {
        if (IsOffline()) { return; }
        StartCoroutine(Fetch());
    }

    /// <summary>Offline, the server is not asked and the player is told why.</summary>
    private static bool IsOffline()
    {
        if (Native.IsConnectedNetwork()) { return false; }
        Native.ShowMessage(App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_TITLE),
                           App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_MESSAGE),
                           App.UI.GetCommonMessage(Message.Common_msg.RANKING_USER_NAME_ERROR_BUTTONCAPTION));
        return true;
    }

    private IEnumerator Send()
    {
        var form = new WWWForm();
        form.AddField("name", SaveData.SystemSaveData.UserName);
        form.AddField("score", SaveData.SystemSaveData.CurrentRankingPoint.ToString());
        // The track record goes as its enum number, so NONE is sent as 0.
        form.AddField("track_record", ((int)SaveData.SystemSaveData.TrackRecord).ToString());
        var www = new WWW(Property.ApiUrl + "ranking/send", form);
        yield return www;
        if (!string.IsNullOrEmpty(www.error)) { Debug.LogWarning("ranking send: " + www.error); }
    }

    private IEnumerator Fetch()
    {
        // The name travels in the query string, so it is percent-escaped; an empty name is still
        // sent.
        var www = new WWW(Property.ApiUrl + "ranking/get?name=" + Uri.EscapeDataString(SaveData.SystemSaveData.UserName));
        yield return www;
        var json = Json.Deserialize(www.text) as IDictionary;
        // A transport error, or a reply that does not parse to a JSON object, ends the fetch
        // without updating any screen.
        if (!string.IsNullOrEmpty(www.error) || json == null)
        {
            Debug.LogWarning("ranking fetch: " + www.error);
            // The title's ranking page fetches again on its next open.
            App.UI.Ranking.IsNecessaryFetchScore = true;
            yield break;
        }
        RankingData my = ToRankingData((IDictionary)json["my"]);
        // The server holds the player's track record.
        SaveData.SystemSaveData.TrackRecord = (SaveData.TRACK_RECORD)int.Parse(my.track_record);
        SaveData.Save();
        List<RankingData> weekly = ToList(json["weekly"]);
        List<RankingData> top100 = ToList(json["top100"]);
        List<RankingData> around = ToList(json["around"]);
        // The number may come back as either an integer or a floating-point type, which Convert
        // handles but a plain cast would not.
        int total = Convert.ToInt32(json["total"]);

        // The RANKING state shows the older screen; otherwise the title's ranking page.
        UIRankingOld old = FindObjectOfType<UIRankingOld>();
        if (old != null)
        {
            // my is passed by ref, so the screen can change this method's copy of the struct.
            old.UpdateRanking(ref my, weekly, top100, around, total);
        }
        else
        {
            App.UI.Ranking.UpdateRanking(ref my, weekly, top100, around, total);
        }
    }

    private static List<RankingData> ToList(object list)
    {
        var result = new List<RankingData>();
        // Every element must be a JSON object; the server's order is kept.
        foreach (IDictionary entry in (IList)list)
        {
            result.Add(ToRankingData(entry));
        }
        return result;
    }

    private static RankingData ToRankingData(IDictionary entry)
    {
        RankingData data;
        // rank is converted from a number, while name, score and track_record are cast to string,
        // so each of those three must arrive as a JSON string.
        data.rank = Convert.ToInt32(entry["rank"]);
        data.name = (string)entry["name"];
        data.score = (string)entry["score"];
        data.track_record = (string)entry["track_record"];
        return data;
    }
}
