/// <summary>
/// Holds one powerup level's info text, level, float factor and coin cost.
/// </summary>
public class PowerupData
{
	public string info;
	public int level;
	public float factor;
	public int requiredCoin;
}
