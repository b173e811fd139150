using System;
using System.IO;
using UnityEngine;
using Xunit;

public class HostTests : SceneTest
{
	[Fact]
	public void TheStartTapsTheTitleIntoThePrologueOnAFirstPlay()
	{
		string folder = Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid().ToString("N"));
		TextWriter console = Console.Out;
		var output = new StringWriter();
		// Main prints to the console, so its output is captured here and the real writer is put
		// back in finally even if Main throws.
		Console.SetOut(output);
		try
		{
			Program.Main(new[] { folder });
		}
		finally
		{
			Console.SetOut(console);
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
		}
		Assert.Contains("Scene loaded: Prologue", output.ToString());
		Assert.Contains("first play ahead", output.ToString());
	}
}
