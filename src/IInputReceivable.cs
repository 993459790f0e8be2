using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every screen that takes input from LayerManager. It handles the buttons registered by
/// name in its own object tree: a touch that begins on a button calls its press action, and the
/// release on the same button calls its release action with the button's GameObject.
/// </summary>
public abstract class IInputReceivable : MonoBehaviour
{
	private const float MAX_RAYCAST_DISTANCE = 100f;

	private readonly Dictionary<string, Action<GameObject>[]> mButtonActions = new Dictionary<string, Action<GameObject>[]>();

	private GameObject mPressedButton;

	/// <summary>
	/// Returns whether the touch was on one of this receiver's buttons.
	/// </summary>
	public virtual bool OnTouch(Vector3 screenPosition, InputManager.TouchPhases phase)
	{
		GameObject button = this.GetButtonAt(screenPosition);
		if (phase == InputManager.TouchPhases.Began)
		{
			this.mPressedButton = button;
			if (button != null)
			{
				this.mButtonActions[button.name][0](button);
			}
		}
		else if (phase == InputManager.TouchPhases.Ended)
		{
			if (button != null && button == this.mPressedButton)
			{
				this.mButtonActions[button.name][1](button);
			}
			this.mPressedButton = null;
		}
		return button != null;
	}

	/// <summary>
	/// Returns whether the back event was used here, which stops it going further.
	/// </summary>
	public virtual bool ExecuteAndBlockBackButtonEvent()
	{
		return false;
	}

	/// <summary>
	/// A second registration of the same name replaces the first.
	/// </summary>
	protected void RegisterButtonAction(string name, Action<GameObject> press, Action<GameObject> release)
	{
		this.mButtonActions[name] = new Action<GameObject>[] { press, release };
	}

	/// <summary>
	/// The nearest registered button that is active, has an enabled collider and is hit by the main
	/// camera's ray.
	/// </summary>
	private GameObject GetButtonAt(Vector3 screenPosition)
	{
		Ray ray = Camera.main.ScreenPointToRay(screenPosition);
		GameObject nearest = null;
		float nearestDistance = float.MaxValue;
		foreach (Transform candidate in this.GetComponentsInChildren<Transform>())
		{
			Collider collider = candidate.GetComponent<Collider>();
			RaycastHit hit;
			if (this.mButtonActions.ContainsKey(candidate.name) && collider != null && collider.enabled &&
				collider.Raycast(ray, out hit, MAX_RAYCAST_DISTANCE) && hit.distance < nearestDistance)
			{
				nearest = candidate.gameObject;
				nearestDistance = hit.distance;
			}
		}
		return nearest;
	}
}
