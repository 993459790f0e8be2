// Plays the engine's part for the start command: loads the first scene, steps frames and feeds
// the touches, the back key and the network that the commands ask for.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Driver
{
	/// <summary>Frames stepped after each action, for layers to start and scenes to load.</summary>
	private const int SETTLE_FRAMES = 10;

	public static void Start(string scene)
	{
		Scenes.Register();
		Engine.LoadScene(scene);
		Frames(SETTLE_FRAMES);
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.Step();
	}

	public static void Wait(float seconds) => Frames((int)Math.Ceiling(seconds / Engine.FrameTime));

	/// <summary>The newest active object of that name.</summary>
	public static GameObject Find(string name) => Engine.SceneObjects.LastOrDefault(o => o.name == name);

	/// <summary>A touch that begins and ends at the named object's point on the screen.</summary>
	public static bool Tap(string name)
	{
		GameObject target = Find(name);
		if (target == null) return false;
		Collider collider = target.GetComponent<Collider>();
		Vector3 point = UnityEngine.Camera.main.WorldToScreenPoint(collider != null ? collider.bounds.center : target.transform.position);
		Touch(point, TouchPhase.Began, TouchPhase.Ended);
		return true;
	}

	/// <summary>A drag on the playfield, from the cannon to world point x, y.</summary>
	public static void Aim(float x, float y)
	{
		Camera camera = UnityEngine.Camera.main;
		Engine.Touch(camera.WorldToScreenPoint(Find("Cannon").transform.position), TouchPhase.Began);
		Engine.Step();
		// Moved twice: the first turns the cannon, the second draws the path from where it now points.
		Touch(camera.WorldToScreenPoint(new Vector3(x, y, 0f)), TouchPhase.Moved, TouchPhase.Moved, TouchPhase.Ended);
	}

	public static void Back()
	{
		Engine.KeyDown(KeyCode.Escape);
		Engine.Step();
		Frames(SETTLE_FRAMES);
	}

	private static void Touch(Vector2 point, params TouchPhase[] phases)
	{
		foreach (TouchPhase phase in phases)
		{
			Engine.Touch(point, phase);
			Engine.Step();
		}
		Frames(SETTLE_FRAMES);
	}

	/// <summary>The scene, the input stack (top last), the texts, the visible named objects and
	/// the music playing.</summary>
	public static string Show()
	{
		StringBuilder text = new StringBuilder();
		text.AppendLine("scene: " + Application.loadedLevelName);
		text.AppendLine("input stack: " + string.Join(", ", InputStack()));
		foreach (tk2dTextMesh mesh in UnityEngine.Object.FindObjectsOfType(typeof(tk2dTextMesh)).Cast<tk2dTextMesh>().Where(m => m.text != ""))
		{
			text.AppendLine("text " + mesh.name + ": " + mesh.text.Replace("\n", " "));
		}
		foreach (GameObject o in Engine.SceneObjects.Where(Visible))
		{
			text.AppendLine("object " + o.name + " " + (Vector2)o.transform.position);
		}
		AudioSource music = UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().FirstOrDefault(a => a.loop && a.isPlaying);
		text.Append("music: " + (music != null ? music.clip.name : "none"));
		return text.ToString();
	}

	public static string[] InputStack()
	{
		IList stack = (IList)typeof(LayerManager).GetField("mStack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(LayerManager.Instance);
		return stack.Cast<object>()
			.Select(entry => (IInputReceivable)entry.GetType().GetField("Receiver").GetValue(entry))
			.Where(receiver => receiver != null)
			.Select(receiver => receiver.GetType().Name).ToArray();
	}

	/// <summary>Objects with an enabled collider, and shown sprites that are not a part of one.</summary>
	private static bool Visible(GameObject o)
	{
		if (HasCollider(o)) return true;
		Renderer renderer = o.GetComponent<Renderer>();
		for (Transform t = o.transform.parent; t != null; t = t.parent)
		{
			if (HasCollider(t.gameObject)) return false;
		}
		return renderer != null && renderer.enabled;
	}

	private static bool HasCollider(GameObject o)
	{
		Collider collider = o.GetComponent<Collider>();
		return collider != null && collider.enabled;
	}
}
