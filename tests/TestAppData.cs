using System;
using System.IO;
using Xunit;

// The tests share files (Language.txt, AtlasServer.log), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalvoNex.Tests
{
	// Points the user's application data at a folder of the test run's own, so that no test reads
	// or changes the real GalvoNex folder.
	public static class TestAppData
	{
		static TestAppData()
		{
			string directory = Path.Combine(Path.GetTempPath(), "GalvoNexTests" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(directory);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", directory);
		}

		// Use
		public static void Use()
		{
		}
	}
}
