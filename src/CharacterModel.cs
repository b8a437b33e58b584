/// <summary>
/// A playable character, as the CharacterList data describes it.
/// </summary>
public class CharacterModel
{
    public const int MAX_LEVEL = 10;

    private readonly CharacterList.InnerClass m_Data;

    public CharacterModel(CharacterList.InnerClass data)
    {
        m_Data = data;
    }

    public string Name { get { return App.UI.GetCommonMessage(m_Data.NameMsgKey); } }
    public string SpriteName { get { return m_Data.SpriteName; } }
    public float PointBonus { get { return m_Data.PointBonus; } }
}
