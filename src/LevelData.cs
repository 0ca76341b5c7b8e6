/// <summary>
/// Holds a level number, the score required for it, and an info text.
/// </summary>
public class LevelData
{
	public string info;
	public int level;
	public int requiredScore;
}
