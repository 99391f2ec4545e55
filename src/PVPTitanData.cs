/*
 * Carries one titan's pilot, power, medals and class from a battle result, and writes them back
 * under the same keys (pilot, power, medals, class) that the JSON constructor reads.
 */
using SimpleJSON;

public class PVPTitanData
{
	
	public string pilot;
	public int power;
	public int medals;
    public string titanClass;
	
	public PVPTitanData()
    {
		
	}
	
	public PVPTitanData(JSONClass obj)
    {
		this.pilot = obj["pilot"].Value;
		this.power = obj["power"].AsInt;
		this.medals = obj["medals"].AsInt;
        this.titanClass = (string) obj["class"];
	}
	
    public JSONClass CreateJSONData()
    {
		JSONClass root = new JSONClass();

        root["pilot"] = this.pilot;
        root["power"] = new JSONData(this.power);
        root["medals"] = new JSONData(this.medals);
        root["class"]  = this.titanClass;
			
		return root;
    }
}
