/*
 * Checks how TMXLoad parses a level file written by the test, and that it loads every level named
 * in cLevelName. Cells reads a layer into a flat array, with index i at column i % width and row i
 * / width, so it matches the CSV order.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TMXLoadTests : LevelFileTest
{
	static int[] Cells(TMXLoad.LayerData layer)
	{
		return Enumerable.Range(0, layer.mWidth * layer.mHeight).Select(i => layer.get(i % layer.mWidth, i / layer.mWidth)).ToArray();
	}

	[Fact]
	public void ALevelFileIsReadIntoLayersCharactersAndDialogs()
	{
		// Terrain values subtract the BG firstgid of 5: 5 gives 0 and 22 gives 17, while 3 and 0
		// both give −1. Character gids subtract 101, so 102 gives type 1.
		UseLevel("test_parse", @"<map width=""3"" height=""2"">
<properties>
<property name=""DialogImg0"" value=""Img_A""/>
<property name=""DialogExpText0"" value=""exp_a""/>
<property name=""DialogBtnText0"" value=""btn_a""/>
<property name=""DialogExpText1"" value=""exp_b""/>
<property name=""DialogImg2"" value=""Img_C""/>
<property name=""BulletTrajectory"" value=""true""/>
<property name=""BgName"" value=""StageBgFar_03""/>
</properties>
<tileset firstgid=""5"" name=""BG""/>
<tileset firstgid=""101"" name=""Character""/>
<layer name=""背景"" width=""3"" height=""2""><data encoding=""csv"">
37,0,38,
0,70,0
</data></layer>
<layer name=""地形"" width=""3"" height=""2""><data encoding=""csv"">
0,0,0,
5,3,22
</data></layer>
<objectgroup>
<properties><property name=""Note"" value=""group""/></properties>
<object gid=""102"" x=""64"" y=""96""><properties><property name=""Wait"" value=""1.5""/></properties></object>
<object gid=""101"" x=""0"" y=""32""/>
</objectgroup>
</map>");
		var tmx = new GameObject("MapCreator").AddComponent<TMXLoad>();
		// On a device whose locale writes decimals with a comma, the file's 1.5 is still 1.5.
		System.Globalization.CultureInfo locale = System.Globalization.CultureInfo.CurrentCulture;
		// A comma-decimal locale checks that Wait is parsed independently of the current culture.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try { tmx.loadLevel("test_parse"); }
		finally { System.Globalization.CultureInfo.CurrentCulture = locale; }

		Assert.Equal(new[] { 0, -1, 1, -1, 33, -1 }, Cells(tmx.getBgData()));
		Assert.Equal(new[] { -1, -1, -1, 0, -1, 17 }, Cells(tmx.getTerrainData()));
		TMXLoad.ObjectData chars = tmx.getCharData();
		Assert.Equal(2, chars.mNum);
		Assert.Equal(new object[] { 1, 64, 96, 1.5f }, new object[] { chars.getType(0), chars.getPosX(0), chars.getPosY(0), chars.getWait(0) });
		// An object without a Wait property gets 0.
		Assert.Equal(new object[] { 0, 0, 32, 0f }, new object[] { chars.getType(1), chars.getPosX(1), chars.getPosY(1), chars.getWait(1) });

		TMXLoad.DialogData dialogs = tmx.getDialogData();
		Assert.True(dialogs.isExistData(0));
		Assert.Equal(new[] { "Img_A", "exp_a", "btn_a" }, new[] { dialogs.getImgName(0), dialogs.getExpText(0), dialogs.getBtnText(0) });
		// Entry 1 has text but no image and counts as absent; entry 2 has only an image and counts
		// as present.
		Assert.False(dialogs.isExistData(1));
		Assert.True(dialogs.isExistData(2));
		Assert.Equal("Img_C", dialogs.getImgName(2));
		Assert.True(tmx.isBulletTrajectoryVisible());
		Assert.Equal("StageBgFar_03", tmx.getBgName());
	}

	[Fact]
	public void EveryLevelHasAFileThatLoadsAndIsInTheSaveData()
	{
		Load("Map", () => { });
		var tmx = new GameObject("MapCreator").AddComponent<TMXLoad>();
		foreach (string name in Common.Const.cLevelName)
		{
			// The empty name is loaded through index 0.
			if (name == string.Empty) tmx.loadLevel(0);
			else tmx.loadLevel(name);
			TMXLoad.LayerData terrain = tmx.getTerrainData();
			// Each level file must have terrain at the bottom-left cell, exactly one character, no
			// dialog and the default background.
			Assert.Equal(0, terrain.get(0, terrain.mHeight - 1));
			Assert.Equal(1, tmx.getCharData().mNum);
			Assert.False(tmx.getDialogData().isExistData(0));
			Assert.Equal("StageBgFar_00", tmx.getBgName());
			Assert.True(name == string.Empty || SaveDataMgr.Instance.isExistLevel(name), name);
		}
	}
}
