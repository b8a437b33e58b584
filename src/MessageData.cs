using UnityEngine;

/// <summary>
/// A message table of one language: one text per id of Message.Common_msg or Message.Game_msg.
/// </summary>
public class MessageData : ScriptableObject
{
    public enum LANGUAGE
    {
        ENGLISH,
        JAPAN,
        CHINESE,
        KOREAN,
    }

    [SerializeField]
    private string[] m_Texts;

    public string GetString(int id)
    {
        return m_Texts[id];
    }
}
