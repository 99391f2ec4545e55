/*
 * Builds a fixed "init_state" request holding only cmd and ts; ToJSON returns the same instance
 * each time.
 */
using SimpleJSON;

public class InitStateCommand : Command
{
    JSONClass objData;

    public InitStateCommand()
    {
        objData     = new JSONClass();
        id          = "init_state";
        ts          = Utils.GetTimestamp();

        objData["cmd"]          =       new JSONData( id );
        objData["ts"]           =       new JSONData( ts );
    }

    public override JSONClass ToJSON()
    {
        return objData;
    }
}
