using UnityEngine;

public static class FileUtil
{
    /// <summary>The URL of the streaming assets folder, ending in '/', for WWW.</summary>
    public static string streamingAssetPath
    {
        get { return "file://" + Application.streamingAssetsPath + "/"; }
    }
}
