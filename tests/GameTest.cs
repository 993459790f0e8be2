using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs as in a new process: the game, the engine stand-in and the host load afresh in
/// their own load context, with a fresh data folder, so no singleton or saved value carries over.
/// A test begins with <c>if (RanInFreshContext()) return;</c>.
/// </summary>
public abstract class GameTest
{
	private static readonly string[] Fresh = { "Assembly-CSharp", "Stubs", "host", "tests" };

	protected bool RanInFreshContext([CallerMemberName] string test = null)
	{
		if (AssemblyLoadContext.GetLoadContext(GetType().Assembly) != AssemblyLoadContext.Default) return false;
		string data = Directory.CreateTempSubdirectory("game-test-").FullName;
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
		// Preferences live in the Personal folder, $HOME/Documents, which must exist to be found.
		Environment.SetEnvironmentVariable("HOME", data);
		Directory.CreateDirectory(Path.Combine(data, "Documents"));
		FreshContext context = new FreshContext();
		try
		{
			Type type = context.LoadFromAssemblyPath(GetType().Assembly.Location).GetType(GetType().FullName);
			type.GetMethod(test).Invoke(Activator.CreateInstance(type), null);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		finally
		{
			context.Unload();
			Directory.Delete(data, true);
		}
		return true;
	}

	private class FreshContext : AssemblyLoadContext
	{
		public FreshContext() : base(isCollectible: true)
		{
		}

		protected override Assembly Load(AssemblyName name)
		{
			return Fresh.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
		}
	}

	/// <summary>Starts the game at StartScene and lets it reach the menu.</summary>
	protected static void StartGame(string scene = "StartScene") => Driver.Start(scene);

	protected static void Tap(string name) => Assert.True(Driver.Tap(name), "no active object named " + name);

	protected static string Top => Driver.InputStack().LastOrDefault();

	protected static string[] Texts => UnityEngine.Object.FindObjectsOfType(typeof(tk2dTextMesh)).Cast<tk2dTextMesh>().Select(t => t.text).ToArray();

	protected static T Find<T>() => (T)(object)UnityEngine.Object.FindObjectsOfType(typeof(T)).LastOrDefault();

	/// <summary>Menu, campaign selection, then the Regular campaign's level select.</summary>
	protected static void OpenLevelSelect()
	{
		StartGame();
		Tap("ButtonPlay");
		Tap("PlayRegular");
	}

	/// <summary>Loads the level through the game's own scene change.</summary>
	protected static void PlayLevel(int level)
	{
		StartGame();
		Util.LoadScene("Level" + level);
		Driver.Frames(10);
	}

	/// <summary>A drag whose shell comes down on world point x, y: the drag's end is the top of the
	/// path, worked out from the cannon, the muzzle and gravity as AimAssistant draws it.</summary>
	protected static void ShootAt(float x, float y, float top = 2.5f)
	{
		Vector3 cannon = Driver.Find("Cannon").transform.position;
		float g = -Physics.gravity.y;
		Vector3 hole = new Vector3(0f, 0.6f, 0f);
		Vector3 end = Vector3.zero;
		for (int i = 0; i < 10; i++)
		{
			Vector3 start = cannon + hole;
			float up = Mathf.Sqrt(2f * (top - start.y) / g), down = Mathf.Sqrt(2f * (top - y) / g);
			float vx = (x - start.x) / (up + down);
			end = new Vector3(start.x + vx * up, top, 0f);
			hole = new Vector3(vx, g * up, 0f).normalized * 0.6f;
		}
		Vector3 offset = new Vector3(hole.x * 1.35f * 1.5f, Mathf.Clamp(hole.y * 1.5f * 1.5f, 0.3f, 0.5f), 0f);
		Driver.Aim(end.x - offset.x, end.y - offset.y);
	}
}
