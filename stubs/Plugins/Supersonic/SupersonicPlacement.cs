// Stand-in for the Supersonic SDK: a reward placement
public class SupersonicPlacement
{
}
