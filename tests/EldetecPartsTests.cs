/*
 * Tests single game parts one at a time, each in a small scene built inside Load or with Obj. The
 * parts are the debug console's line lifetimes, the TreeContainer, the language image switch, the
 * store link, the pressed looks of two buttons, StableAspect's letterbox, the RaycastExtender's
 * empty mesh and TestWaken's translation. CameraRectAt changes the screen size only around its
 * load and restores it right after.
 */
using System.Reflection;
using ELDETEC;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EldetecPartsTests : SceneTest
{
	[Fact]
	public void DebugConsoleLinesExpireAfterTheirLife()
	{
		UnityEngine.Debug.isDebugBuild = true;
		Load("Game", () => Obj("DebugConsole", null, typeof(DebugConsole)));
		DebugConsole.Instance.Write("b", 1);
		// Lines are written with lives of 1, 2 and 1 frames, the second "b" repeating the first.
		DebugConsole.Instance.Write("a", 2);
		DebugConsole.Instance.Write("b", 1);
		string shown = "";
		for (int i = 0; i < 4; i++)
		{
			EngineLoop.Step();
			// GUI.LastLabel holds the label drawn in the frame just stepped, and "|" marks the end
			// of each frame.
			shown += GUI.LastLabel + "|";
		}
		// Traced per frame: the first shows "a" and one "b", the repeat adding no line; the second
		// shows only "a", whose life is 2; the third and fourth show nothing.
		Assert.Equal("a\nb\n|a\n|||", shown);
	}

	[Fact]
	public void TreeContainerAddsRemovesClearsAndCounts()
	{
		var root = new TreeContainer<string>("root");
		TreeContainer<string> a = root.Add("a");
		TreeContainer<string> b = a.Add("b");
		root.Add("c");
		// b sits under a under root, so its depth is 2, and root counts all three descendants a, b
		// and c.
		Assert.Equal(2, b.GetDepth());
		Assert.Equal(3, root.CountAllChildren);
		Assert.True(root.Contains("b"));

		// Removing a takes b with it: only c stays counted, and b is expected to report IsRoot, so
		// the removal cuts off the grandchild as well.
		root.Remove("a");
		Assert.Equal(1, root.CountAllChildren);
		Assert.False(root.Contains("b"));
		Assert.True(b.IsRoot);

		TreeContainer<string> d = root.Add("d");
		d.Add("e");
		// Clear is likewise expected to cut off d and its child e, leaving root with no count and
		// d a root.
		root.Clear();
		Assert.Equal(0, root.CountAllChildren);
		Assert.False(root.Contains("d"));
		Assert.True(d.IsRoot);
	}

	[Fact]
	public void LocalImageSwitchShowsTheImageOfTheLanguage()
	{
		GameObject jp = null, glb = null;
		foreach (SystemLanguage language in new[] { SystemLanguage.Japanese, SystemLanguage.English })
		{
			Config.ChangeLanguage(language);
			// Each language loads Title afresh, and jp and glb are set to that load's images.
			Load("Title", () =>
			{
				var sw = Obj("Logo", null, typeof(LocalImageSwitch)).GetComponent<LocalImageSwitch>();
				sw.imageJP = jp = Obj("ImageJP", null);
				sw.imageGlb = glb = Obj("ImageGlb", null);
			});
			EngineLoop.Step();
			// Only the image of the current language is expected to stay active: ImageJP for
			// Japanese, ImageGlb otherwise.
			Assert.Equal(language == SystemLanguage.Japanese, jp.activeSelf);
			Assert.Equal(language != SystemLanguage.Japanese, glb.activeSelf);
		}
	}

	[Fact]
	public void AppStoreLinkOpensTheStorePageOfTheAppOnEachPlatform()
	{
		var link = Obj("RateButton", null, typeof(AppStoreLinkController)).GetComponent<AppStoreLinkController>();
		// The private app ids are set by reflection before the first click reads them.
		typeof(AppStoreLinkController).GetField("androidAppId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(link, "com.example.game");
		typeof(AppStoreLinkController).GetField("iOSAppId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(link, "123456789");
		link.OnClick();
		Application.platform = RuntimePlatform.IPhonePlayer;
		link.OnClick();
		Assert.Equal(new[] { "market://details?id=com.example.game", "itms-apps://itunes.apple.com/app/id123456789" }, Application.OpenedURLs);
	}

	[Fact]
	public void MyButtonSinksAndGreysWhilePressed()
	{
		MyButton button = null;
		Text text = null;
		Load("Shop", () =>
		{
			// The Image is added ahead of MyButton, and the text sits under Content, the object
			// expected to sink.
			GameObject go = Obj("Button", null, typeof(Image));
			GameObject content = Obj("Content", go);
			text = Text("Text", content);
			text.color = new Color(1f, 1f, 1f, 0.5f);
			button = go.AddComponent<MyButton>();
		});
		// Pressing is expected to lower Content to y = -8 and scale the text's colour by 0.7 (1 ×
		// 0.7 = 0.7 per channel), keeping its alpha of 0.5, and to tint the Image to 0.7 as well.
		button.SimulatePress(true);
		Assert.Equal(-8f, text.transform.parent.localPosition.y);
		Assert.Equal(new Color(0.7f, 0.7f, 0.7f, 0.5f), text.color);
		Assert.Equal(0.7f, button.GetComponent<Image>().color.b);
		button.SimulatePress(false);
		Assert.Equal(0f, text.transform.parent.localPosition.y);
		Assert.Equal(new Color(1f, 1f, 1f, 0.5f), text.color);

		button.GetComponent<Image>().raycastTarget = false;
		button.interactable = false;
		// With interactable off, SimulatePress reports the Disabled state, which is expected to
		// sink Content as a press does but leave the text's colour at 1.
		button.SimulatePress(false);
		Assert.Equal(-8f, text.transform.parent.localPosition.y);
		Assert.Equal(1f, text.color.r);
	}

	[Fact]
	public void CloseButtonSinksWhilePressedAndReturns()
	{
		CloseButton button = null;
		Load("Map", () =>
		{
			GameObject go = Obj("CloseButton", null);
			go.transform.localPosition = new Vector3(10f, 20f, 0f);
			button = go.AddComponent<CloseButton>();
		});
		button.SimulatePress(true);
		// The button is expected to drop by 5, from y = 20 to 15, and come back on release.
		Assert.Equal(new Vector3(10f, 15f, 0f), button.transform.localPosition);
		button.SimulatePress(false);
		Assert.Equal(new Vector3(10f, 20f, 0f), button.transform.localPosition);
	}

	/// <summary>
	/// The screen size is set only around the Load, so StableAspect sees it while the scene is
	/// built, and later tests see the old size again.
	/// </summary>
	static Rect CameraRectAt(int width, int height)
	{
		int oldWidth = Screen.width, oldHeight = Screen.height;
		Screen.width = width;
		Screen.height = height;
		Camera camera = null;
		Load("Game", () => camera = Obj("Main Camera", null, typeof(Camera), typeof(StableAspect)).GetComponent<Camera>());
		Screen.width = oldWidth;
		Screen.height = oldHeight;
		// The orthographic size is expected to be 5.625 at either screen size.
		Assert.Equal(5.625f, camera.orthographicSize);
		return camera.rect;
	}

	[Fact]
	public void StableAspectLetterboxesWiderAndTallerScreens()
	{
		// Both rects fit a 16:9 view: 1440 / 720 = 2, so (16/9) / 2 ≈ 0.8889 of the width is used,
		// with bars of 0.0556 on each side; 1280 / 800 = 1.6, so 1.6 / (16/9) = 0.9 of the height
		// is used, with 0.05 above and below.
		Rect wide = CameraRectAt(1440, 720);
		Assert.Equal(0.0556f, wide.x, 4);
		Assert.Equal(0.8889f, wide.width, 4);
		Rect tall = CameraRectAt(1280, 800);
		Assert.Equal(0.05f, tall.y, 4);
		Assert.Equal(0.9f, tall.height, 4);
	}

	[Fact]
	public void RaycastExtenderDrawsNothingButTakesRaycasts()
	{
		var mesh = new VertexHelper();
		// The plain Image builds a quad of 4 vertices into the helper.
		Obj("Plain", null, typeof(Image)).GetComponent<Image>().RebuildMesh(mesh);
		Assert.Equal(4, mesh.currentVertCount);
		var extender = Obj("Extender", null, typeof(ELDETEC.RaycastExtender)).GetComponent<ELDETEC.RaycastExtender>();
		// The extender rebuilds the same helper, so 0 vertices shows it cleared the quad and added
		// none, while it still takes raycasts.
		extender.RebuildMesh(mesh);
		Assert.Equal(0, mesh.currentVertCount);
		Assert.True(extender.raycastTarget);
	}

	[Fact]
	public void TestWakenTranslatesTheSceneTexts()
	{
		Text text = null;
		Load("Test", () =>
		{
			// The Text starts out holding the key "40005", and after one frame TestWaken is
			// expected to have put "Purchasing..." in its place.
			text = Text("Message", null, "40005");
			Obj("TestWaken", null, typeof(TestWaken));
		});
		EngineLoop.Step();
		Assert.Equal("Purchasing...", text.text);
	}
}
