/// <summary>
/// Holds the level sets of the course; the first one picks the starting background.
/// </summary>
public class Generator : Singleton<Generator>
{
    public LevelSetList levelSetList;
}
