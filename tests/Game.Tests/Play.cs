using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the host does: a clean engine, the host's scene table, a fresh preferences folder.
static class Play
{
	public static void Start(string scene)
	{
		EngineHost.Reset();
		EngineHost.DataFolder = Directory.CreateTempSubdirectory("game-tests").FullName;
		EngineHost.SceneNames.Clear();
		EngineHost.SceneNames.AddRange(SceneTable.Order);
		EngineHost.BuildScene = SceneTable.Build;
		EngineHost.BuildPrefab = SceneTable.BuildPrefab;
		SceneTable.Start(scene);
		EngineHost.Frame();
	}
}
