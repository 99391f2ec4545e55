/*
 * Builds or restores an "extractor_collect" command that carries one resource type. One
 * constructor reads it back from a JSON object with cmd, ts and resource keys, and the other
 * stamps the current time. ToJSON writes those three keys.
 */
using SimpleJSON;

public class ExtractorsCollectCommand : Command
{
    string _extractorType;

    public ExtractorsCollectCommand(JSONClass objData)
    {
        id      = objData["cmd"].Value;
        ts      = objData["ts"].AsInt;
        _extractorType = objData["resource"].Value;
    }

    public ExtractorsCollectCommand(string extractorType, bool minRequired)
    {
        id               = "extractor_collect";
        ts               = Utils.GetTimestamp();
        _extractorType   = extractorType;
    }

    public override JSONClass ToJSON()
    {
        JSONClass obj = new JSONClass();
        obj["cmd"]  = new JSONData(id);
        obj["resource"] = new JSONData(_extractorType);
        obj["ts"]   = new JSONData( ts );

        return obj;
    }
}
