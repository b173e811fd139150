using UnityEngine;
using Xunit;

public class SaveDataTests : SceneTest
{
	[Fact]
	public void SavedDataIsLoadedByTheNextRun()
	{
		Load("Title", () => { });
		SaveDataMgr.Instance.addCoinNum(120);
		SaveDataMgr.Instance.save();

		EngineLoop.Reset();
		Load("Title", () => { });
		Assert.Equal(120, SaveDataMgr.Instance.CoinNum);
	}
}
