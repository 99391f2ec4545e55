/// <summary>
/// Holds the fixed paths and numbers for atlas lookup and the current detail level, index 0 for
/// high and 1 for low, which selects an entry of LodsUri or LodsUriResources. Resources-relative
/// paths are built by plain concatenation, project paths as Assets/&lt;lod folder&gt;/&lt;name&gt;,
/// and absolute paths through PathUtils under the data folder.
/// </summary>
public static class AtlasConfig {
    public const string IndexStorageUriNoFile = "Resources/Atlases";
    public const string IndexStorageUriFull = "Assets/Resources/Atlases/AtlasesIndex.prefab";
    public const string IndexStorageUriResources = "Atlases/AtlasesIndex";

    public const string AtlasExtensionFormat = "{0}.png";
    public const string ProjectPathFortmat = "Assets/{0}/{1}";

    public const int HighLodIndexFallback = 0;
    public const int LowLodIndexFallback = 1;

    public const int DefaultLodIndex = 0;
    public const int NextLodIndex = 1;

    public const float LowDetailsLodMultiplier = 2.0f;
    public const float DefaultMultiplier = 1.0f;

    public const bool GetFromAnotherLodIfAbsent = true;

    private const string PathFormat = "{0}/{1}";
    /// <summary>
    /// Read by LodIndex, IsLod, GetLodImageMultiplier and every helper that takes no explicit
    /// index, so it must stay within the bounds of the two LOD path arrays.
    /// </summary>
    private static int _lodIndex = AtlasConfig.DefaultLodIndex;

    public static readonly string[] LodsUri = new string[] {
        "Resources/Atlases/High", "Resources/Atlases/Low"
    };

    /// <summary>
    /// Entries end with a slash so the atlas name can be appended directly: lod 1 with name "Ui"
    /// gives "Atlases/Low/Ui".
    /// </summary>
    public static readonly string[] LodsUriResources = new string[] {
        "Atlases/High/", "Atlases/Low/"
    };

    public static int LodIndex {
        get {
            return AtlasConfig._lodIndex;
        }
    }

    public static string GetCurrentAtlasesPathInResources() {
        return AtlasConfig.LodsUriResources[AtlasConfig._lodIndex];
    }

    public static string GetAltasPathByNameInResources(string atlasName) {
        return AtlasConfig.LodsUriResources[AtlasConfig._lodIndex] + atlasName;
    }

    public static string GetAltasPathByNameWithLodIndexInResources(string atlasName, int lodIndex) {
        return AtlasConfig.LodsUriResources[lodIndex] + atlasName;
    }

    /// <summary>
    /// Example: atlasName "Ui", lodIndex 0 and includeExtension true give
    /// "Assets/Resources/Atlases/High/Ui.png".
    /// </summary>
    public static string GetAltasPathByNameWithLodIndexInProject(string atlasName, int lodIndex, bool includeExtension) {
        string projectPath = string.Format(AtlasConfig.ProjectPathFortmat, AtlasConfig.LodsUri[lodIndex], atlasName);
        return includeExtension ? string.Format(AtlasExtensionFormat, projectPath) : projectPath;
    }

    public static string GetFullPathToAtlasFileByLodIndex(string atlasName, int lodIndex) {
        // For name "Ui" at index 0 this yields Application.dataPath +
        // "/Resources/Atlases/High/Ui.png".
        return PathUtils.GetAbsolutePath(AtlasConfig.LodsUri[lodIndex], string.Format(AtlasConfig.AtlasExtensionFormat, atlasName));
    }

    public static bool IsLod() {
        return AtlasConfig._lodIndex > 0;
    }

    public static float GetLodImageMultiplier() {
        // Only index 1 gets the 2x multiplier; any other index gets 1.
        return AtlasConfig._lodIndex == 1 ? AtlasConfig.LowDetailsLodMultiplier : AtlasConfig.DefaultMultiplier;
    }
}
