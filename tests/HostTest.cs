using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a reset engine and a new campaign, saving under a folder of its own.</summary>
public abstract class HostTest : IDisposable
{
	protected readonly string dataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected HostTest()
	{
		Host.Reset(dataPath);
	}

	public void Dispose()
	{
		Engine.Reset();
		if (System.IO.Directory.Exists(dataPath)) System.IO.Directory.Delete(dataPath, true);
	}
}
