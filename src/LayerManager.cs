using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One stack of input receivers, some of them layers: objects instantiated on top. Input goes from
/// the top down until a receiver uses it or blocks the ones below. Layers belong to the scene they
/// were added in; entries whose objects are gone are dropped.
/// </summary>
public class LayerManager : MonoBehaviour
{
	/// <summary>
	/// Each is a prefab loaded by its name.
	/// </summary>
	public enum Layers
	{
		PopUp,
		PopUp2Btn,
		PopUp2BtnPremium,
		PreLoadingBlackAlpha,
		TutorialPopup,
		BuyCompleteTrajectory,
		BuyCompleteTrajectoryVideo,
		CampaignAdvertisement
	}

	private class Entry
	{
		public IInputReceivable Receiver;
		public GameObject Layer;
		public bool BlocksBelow;
	}

	private readonly List<Entry> mStack = new List<Entry>();

	public static LayerManager Instance
	{
		get;
		private set;
	}

	/// <summary>
	/// Created with the InputManager that feeds it, on first use; both survive scene loads.
	/// </summary>
	static LayerManager()
	{
		GameObject gameObject = new GameObject("LayerManager");
		Instance = gameObject.AddComponent<LayerManager>();
		gameObject.AddComponent<InputManager>();
	}

	private void Awake()
	{
		DontDestroyOnLoad(this);
	}

	public GameObject AddLayerOnTop(Layers layer, bool blocksBelow)
	{
		return this.AddLayerOnTop((GameObject)Resources.Load(layer.ToString()), blocksBelow);
	}

	/// <summary>
	/// The instance wakes now and starts on the next frame. blocksBelow tells whether receivers
	/// below it stop getting input.
	/// </summary>
	public GameObject AddLayerOnTop(GameObject prefab, bool blocksBelow)
	{
		GameObject layer = (GameObject)Instantiate(prefab);
		this.mStack.Add(new Entry { Receiver = layer.GetComponent<IInputReceivable>(), Layer = layer, BlocksBelow = blocksBelow });
		return layer;
	}

	public void RegisterInputReceivableOnTop(IInputReceivable receiver, bool blocksBelow)
	{
		this.mStack.Add(new Entry { Receiver = receiver, BlocksBelow = blocksBelow });
	}

	public void UnregisterInputReceivable(IInputReceivable receiver)
	{
		this.mStack.RemoveAll(entry => entry.Receiver == receiver);
	}

	/// <summary>
	/// Destroys the topmost layer; receivers registered without a layer stay.
	/// </summary>
	public void RemoveTopLayer()
	{
		Entry top = this.Entries().FindLast(entry => entry.Layer != null);
		if (top != null)
		{
			this.RemoveLayer(top.Layer);
		}
	}

	public void RemoveLayer(GameObject layer)
	{
		this.mStack.RemoveAll(entry => entry.Layer == layer);
		Destroy(layer);
	}

	public void DispatchTouch(Vector3 screenPosition, InputManager.TouchPhases phase)
	{
		List<Entry> entries = this.Entries();
		for (int i = entries.Count - 1; i >= 0; i--)
		{
			if (entries[i].Receiver.OnTouch(screenPosition, phase) || entries[i].BlocksBelow)
			{
				return;
			}
		}
	}

	public void DispatchBackButton()
	{
		List<Entry> entries = this.Entries();
		for (int i = entries.Count - 1; i >= 0; i--)
		{
			if (entries[i].Receiver.ExecuteAndBlockBackButtonEvent() || entries[i].BlocksBelow)
			{
				return;
			}
		}
	}

	/// <summary>
	/// A copy of the stack without the entries whose receivers are gone.
	/// </summary>
	private List<Entry> Entries()
	{
		this.mStack.RemoveAll(entry => entry.Receiver == null);
		return new List<Entry>(this.mStack);
	}
}
