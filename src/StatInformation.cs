/// <summary>
/// Holds one record of plain public fields, the room and design names, design number, maximum and
/// current moves and adShown, all set together by the constructor.
/// </summary>
public class StatInformation
{
    public string roomName;
    public string designName;
    public int desingNumber;
    public int movesMax;
    public int movesCurrent;
    public int adShown;

    public StatInformation(string roomName, string designName, int desingNumber, int movesMax, int movesCurrent, int adShown)
    {
        this.roomName = roomName;
        this.designName = designName;
        this.desingNumber = desingNumber;
        this.movesMax = movesMax;
        this.movesCurrent = movesCurrent;
        this.adShown = adShown;
    }
}
