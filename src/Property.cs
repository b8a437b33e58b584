/// <summary>
/// Build settings. ApiUrl is where the ad and ranking server answers.
/// </summary>
public static class Property
{
    public static string ApiUrl = "http://localhost:8080/";
    public static string BundleIdentifier = "com.example.runner";
    public static bool release = true;

    /// <summary>Prefix of every save key, so a new save layout starts from fresh data.</summary>
    public static string SaveVersion()
    {
        return "v1_";
    }
}
