/// <summary>
/// Plain holder of four integers: maxPoints, time2point, point2c and point2cNum, copied unchanged
/// from the constructor with no checks.
/// </summary>
public class ScoutsPointData
{
    public int maxPoints;
    public int time2point;
    public int point2c;
    public int point2cNum;

    public ScoutsPointData(int aMaxPoints, int aTime2point, int aPoint2c, int aPoint2cNum)
    {
        this.maxPoints = aMaxPoints;
        this.time2point = aTime2point;
        this.point2c = aPoint2c;
        this.point2cNum = aPoint2cNum;
    }
}
