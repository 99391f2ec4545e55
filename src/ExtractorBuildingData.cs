/// <summary>
/// Extractor building data.
/// </summary>
public class ExtractorBuildingData
{
    public int production;
    public int max;
    public int min;

    public ExtractorBuildingData()
    {
    }
}
