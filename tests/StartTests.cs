/*
 * Feeds Main the console commands frames 2 and quit, then checks for exit code 0, the quit request
 * and the boot log line.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class StartTests : GameTest
	{
		[Fact]
		public void ExampleStartsTheBootSceneAndQuits()
		{
			Console.SetIn(new StringReader("frames 2\nquit\n"));

			Assert.Equal(0, Example.Program.Main(new string[0]));

			Assert.True(EngineLoop.QuitRequested);
			Assert.Contains("Boot Scene Start", log.ToString());
		}
	}
}
