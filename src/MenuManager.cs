/*
 * Sets up the menu scene. Awake registers this object as the top input receiver and adds the first
 * HUD layer, and Start plays the menu music.
 */
using System;
using UnityEngine;

public class MenuManager : IInputReceivable, IServiceProvider {
	private const float MAX_RAYCAST_DISTANCE = 100.0f;
	[SerializeField]
	private GameObject mHUD1;
	
	private int mIndexRadius = 0;
	
	// Use this for initialization
	private void Awake() {
		LayerManager.Instance.RegisterInputReceivableOnTop(this, true);
		LayerManager.Instance.AddLayerOnTop(mHUD1, false);
	}

	private void Start() {
		SoundManager.Instance.PlayMenuMusic();
	}
}
