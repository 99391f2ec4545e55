// Stand-in for the Supersonic SDK: an error report
public class SupersonicError
{
	public int getCode() { return 0; }
	public string getDescription() { return ""; }
	public int getErrorCode() { return 0; }
}
