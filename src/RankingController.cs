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
    public const int ERROR_SCORE = -1;

    public void sendData()
    {
        StartCoroutine(Send());
    }

    public void getData()
    {
        StartCoroutine(Fetch());
    }

    private IEnumerator Send()
    {
        var form = new WWWForm();
        form.AddField("name", SaveData.SystemSaveData.UserName);
        form.AddField("score", SaveData.SystemSaveData.CurrentRankingPoint.ToString());
        form.AddField("track_record", ((int)SaveData.SystemSaveData.TrackRecord).ToString());
        var www = new WWW(Property.ApiUrl + "ranking/send", form);
        yield return www;
        if (!string.IsNullOrEmpty(www.error)) { Debug.LogWarning("ranking send: " + www.error); }
    }

    private IEnumerator Fetch()
    {
        var www = new WWW(Property.ApiUrl + "ranking/get?name=" + Uri.EscapeDataString(SaveData.SystemSaveData.UserName));
        yield return www;
        var json = Json.Deserialize(www.text) as IDictionary;
        if (!string.IsNullOrEmpty(www.error) || json == null)
        {
            Debug.LogWarning("ranking fetch: " + www.error);
            yield break;
        }
        RankingData my = ToRankingData((IDictionary)json["my"]);
        List<RankingData> weekly = ToList(json["weekly"]);
        List<RankingData> top100 = ToList(json["top100"]);
        List<RankingData> around = ToList(json["around"]);
        int total = Convert.ToInt32(json["total"]);

        // The RANKING state shows the older screen; otherwise the title's ranking page.
        UIRankingOld old = FindObjectOfType<UIRankingOld>();
        if (old != null)
        {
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
        foreach (IDictionary entry in (IList)list)
        {
            result.Add(ToRankingData(entry));
        }
        return result;
    }

    private static RankingData ToRankingData(IDictionary entry)
    {
        RankingData data;
        data.rank = Convert.ToInt32(entry["rank"]);
        data.name = (string)entry["name"];
        data.score = (string)entry["score"];
        data.track_record = (string)entry["track_record"];
        return data;
    }
}
