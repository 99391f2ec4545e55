/*
 * Claims config-channel version messages by returning true, so no later subscriber receives them,
 * and does nothing else with them.
 */
using SimpleJSON;

public class ConfigServerNotification : BaseServerNotification
{
    #region Constants

    private const string ConfigChannel = "config";
    private const string VersionType = "version";

    #endregion

    protected override bool OnMessageInternal(JSONClass obj, string channel, string type, string data)
    {
        if (channel == ConfigChannel && type == VersionType)
        {
            return true;
        }

        return false;
    }
}
