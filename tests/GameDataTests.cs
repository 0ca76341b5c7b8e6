using UnityEngine;
using Xunit;

public class GameDataTests : Fresh
{
	[Fact]
	public void SpeedUpgradeTakesItsCoinsAndSavesTheLevel()
	{
		Assert.Equal(0, Data.GetSpeedLevel());
		GameController.TotalCoinSet(1000);
		GameController.SpeedLevelUp(Data.GetNextSpeedLevelData());
		Assert.Equal(700, PlayerPrefs.GetInt("coin"));
		Assert.Equal(1, PlayerPrefs.GetInt("speed_level"));
		Assert.Equal(700, Data.GetTotalCoin());
	}
}
