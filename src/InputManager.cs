using UnityEngine;

/// <summary>
/// Turns the engine's touches into LayerManager's touch dispatch, and the back key into its back
/// event, once a frame.
/// </summary>
public class InputManager : MonoBehaviour
{
	public enum TouchPhases
	{
		Began,
		Moved,
		Ended
	}

	private void Update()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			TouchPhases phase = TouchPhases.Moved;
			if (touch.phase == TouchPhase.Began)
			{
				phase = TouchPhases.Began;
			}
			else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				phase = TouchPhases.Ended;
			}
			LayerManager.Instance.DispatchTouch(touch.position, phase);
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			LayerManager.Instance.DispatchBackButton();
		}
	}
}
