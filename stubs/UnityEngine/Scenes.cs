// Stand-in for the Unity engine's scene manager. Scenes are loaded by name: what a scene holds is
// code that the host registers for that name (Engine.RegisterScene), run when the load completes.
using System;

namespace UnityEngine
{
	public class AsyncOperation
	{
		public bool isDone;
		/// <summary>
		/// Progress here is 0 until done and then 1, while Unity's AsyncOperation reports
		/// fractional progress during a load.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal SceneState state;
		public string name { get { return state != null ? state.name : null; } }
		public bool isLoaded { get { return state != null && state.loaded; } }
		public bool IsValid() { return state != null; }
		public int handle { get { return state != null ? state.handle : 0; } }
		public static bool operator ==(Scene a, Scene b) { return a.state == b.state; }
		public static bool operator !=(Scene a, Scene b) { return a.state != b.state; }
		public override bool Equals(object o) { return o is Scene s && s == this; }
		public override int GetHashCode() { return handle; }
	}

	internal class SceneState
	{
		public string name;
		public int handle;
		public bool loaded;
	}

	public static class SceneManager
	{
		public static Scene GetSceneByName(string name)
		{
			return new Scene { state = Engine.SceneNamed(name) };
		}

		public static Scene GetActiveScene()
		{
			return new Scene { state = Engine.activeScene };
		}

		public static bool SetActiveScene(Scene scene)
		{
			if (scene.state == null || !scene.state.loaded) return false;
			Engine.activeScene = scene.state;
			return true;
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return Engine.LoadScene(sceneName, mode);
		}

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			return Engine.UnloadScene(scene.state);
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			return Engine.UnloadScene(Engine.SceneNamed(sceneName));
		}
	}
}
