/// <summary>
/// Holds one bonus entry's type, coin amount, required score and end time as text.
/// </summary>
public class BonusData
{
	public int type;
	public int coin;
	public int requiredScore;
	public string endTime;
}
