// The scenes and prefabs, built from code as the engine would load them: the objects the scripts
// look up by name, their serialized fields set before they wake, buttons as blank objects with box
// colliders, sprites as blank placeholders and named audio clips.
using System;
using UnityEngine;

/// <summary>
/// Register builds every prefab and resource up front and stores each scene as a builder delegate;
/// Driver.Start calls it before loading the first scene. Named parts are placed with local x, y
/// offsets, and depth is kept on z: playfield content at 0, the HUD at -1, and popups, pause and
/// end screens at -2, all in front of the camera at z -10.
/// </summary>
public static class Scenes
{
	/// <summary>Levels that show the tank, helicopter and airplane tutorials (TipoTutorial 1 to 3).</summary>
	private static readonly int[] TutorialLevels = { 2, 3, 4 };

	public static void Register()
	{
		// The three menu prefabs are created empty first because each one's build step stores
		// references to the others: the main menu points to campaign select, which points back to
		// the main menu and on to level select, which in turn points back to the main menu.
		GameObject mainMenu = Engine.Prefab("MainMenu");
		GameObject campaignSelect = Engine.Prefab("CampaignSelect");
		GameObject levelSelect = Engine.Prefab("LevelSelect");
		BuildMainMenu(mainMenu, campaignSelect);
		BuildCampaignSelect(campaignSelect, mainMenu, levelSelect);
		BuildLevelSelect(levelSelect, mainMenu);

		// One resource per LayerManager.Layers value, stored under the value's own name; a value
		// with no case in BuildLayer still gets an empty root at z -2.
		foreach (LayerManager.Layers layer in Enum.GetValues(typeof(LayerManager.Layers)))
		{
			Engine.RegisterResource(layer.ToString(), BuildLayer(layer));
		}
		Engine.RegisterResource("ActivateCompleteTrajectory", BuildActivateCompleteTrajectory());

		// One explosion prefab is shared by the shells, the cannon's fire effect, the tank, the
		// helicopter and the airplane.
		GameObject effect = Engine.Prefab("Explosion");
		Add<tk2dSprite>(effect);
		// Radii grow from small to large, 0.4 to 0.9, and the array keeps that order when it is
		// handed to the cannon as mProjectiles.
		GameObject[] shells = { Shell("ShellSmall", 0.4f, effect), Shell("ShellMedium", 0.6f, effect), Shell("ShellLarge", 0.9f, effect) };
		// The pause screen is built first so the HUD can hold it. The HUD, the end screen and the
		// shells are built once here and captured by every level's builder, so all levels share
		// these same objects.
		GameObject hud = BuildHud(BuildPause());
		GameObject endLevel = BuildEndLevel();

		Engine.RegisterScene("StartScene", BuildStartScene);
		// Loading and ClearData get only their script root, with no camera object built for them.
		Engine.RegisterScene("Loading", () => Activate(Root("Loading", typeof(Loading))));
		Engine.RegisterScene("ClearData", () => Activate(Root("ClearData", typeof(ClearData))));
		Engine.RegisterScene("Menu", () =>
		{
			GameObject menu = Root("MenuManager", typeof(MenuManager));
			Set(menu.GetComponent<MenuManager>(), "mHUD1", mainMenu);
			Activate(Camera(), menu);
		});
		Engine.RegisterScene("Tutorial", () =>
		{
			GameObject tutorial = Root("Tutorial", typeof(Tutorial));
			Button(tutorial, "ButtonPlay", 0f, -3f);
			Activate(Camera(), tutorial);
		});
		for (int level = 1; level <= Constantes.TOTAL_LEVEL_QUANTITY; level++)
		{
			// The copy gives each closure its own level number. A for loop's variable is shared by
			// all iterations, so capturing level directly would make every scene see its final
			// value, TOTAL_LEVEL_QUANTITY + 1.
			int number = level;
			Engine.RegisterScene("Level" + number, () => BuildLevel(number, shells, effect, hud, endLevel));
		}
	}

	private static void BuildStartScene()
	{
		GameObject start = Root("StartScene", typeof(StartScene));
		GameObject music = Root("SoundManager", typeof(SoundManager));
		SoundManager soundManager = music.GetComponent<SoundManager>();
		// Clip makes a new one-second clip on each call, so SoundManager and SoundFxManager each
		// get their own defeat clip.
		Set(soundManager, "mAudioClipMenu", Clip("menu"));
		Set(soundManager, "mAudioClipDerrota", Clip("defeat"));
		Set(soundManager, "_inGameAudios", new[] { Clip("game-regular"), Clip("game-yellow") });
		GameObject effects = Root("SoundFxManager", typeof(AudioSource), typeof(SoundFxManager));
		SoundFxManager soundFx = effects.GetComponent<SoundFxManager>();
		Set(soundFx, "mAudioClipExplosao", Clip("explosion"));
		Set(soundFx, "mAudioClipTiro", Clip("shot"));
		Set(soundFx, "mAudioClipVitoria", Clip("victory"));
		Set(soundFx, "mAudioClipDerrota", Clip("defeat"));
		Set(soundFx, "mAudioClipBotao", Clip("button"));
		// Activate wakes the roots in argument order, so the StartScene script comes up after the
		// sound and notification objects exist.
		Activate(music, effects, Root("NotificationScheduler", typeof(NotificationScheduler)), start);
	}

	private static void BuildMainMenu(GameObject menu, GameObject campaignSelect)
	{
		MenuHUD hud = Add<MenuHUD>(menu);
		Button(menu, "ButtonPlay", 0f, 0f);
		// Public fields are assigned directly; Set is used for fields named by string.
		hud.RestorePurchasesObj = Button(menu, "ButtonRestore", 6f, -4f);
		Set(hud, "_telaSelecaoPacote", campaignSelect);
	}

	private static void BuildCampaignSelect(GameObject select, GameObject mainMenu, GameObject levelSelect)
	{
		MenuSelectCampaign menu = Add<MenuSelectCampaign>(select);
		Set(menu, "_playRegularCampaign", Button(select, "PlayRegular", -4f, 0f));
		Set(menu, "_playYellowCampaign", Button(select, "PlayYellow", 4f, 0f));
		Set(menu, "_botaoPlayYellowCampaign", Sprite(select, "YellowPlayMark", 4f, 1f));
		Set(menu, "_botaoComprar", Button(select, "ButtonBuy", 4f, -1.5f));
		Set(menu, "_ticketPreco", Text(select, "Price", 5.5f, -1.5f));
		Set(menu, "_oldButtonBuy", Button(select, "OldButtonBuy", 4f, -2.5f));
		Set(menu, "_oldTicketPreco", Text(select, "OldPrice", 5.5f, -2.5f));
		// This is a plain container without a collider. Its button and counter are placed relative
		// to it, so ButtonWatchVideo ends up at (4, -3.5) and VideosLeft at (5.5, -3.5) in the
		// select screen.
		GameObject group = Child(select, "WatchVideoGroup", 4f, -3.5f);
		Set(menu, "_watchVideoGroup", group);
		Set(menu, "_botaoWatchVideo", Button(group, "ButtonWatchVideo", 0f, 0f));
		Set(menu, "_quantityToWatch", Text(group, "VideosLeft", 1.5f, 0f));
		Set(menu, "_botaoVoltar", Button(select, "ButtonBack", -8f, 4f));
		Set(menu, "_menuPrincipal", mainMenu);
		Set(menu, "_menuSelecaoFases", levelSelect);
	}

	private static void BuildLevelSelect(GameObject select, GameObject mainMenu)
	{
		LevelSelect levelSelect = Add<LevelSelect>(select);
		levelSelect.MainMenu = mainMenu;
		GameObject background = Sprite(select, "Background", 0f, 0f);
		// Sprite places children at z 0; this moves the background to z 1, behind the buttons as
		// seen from the camera at z -10.
		background.transform.localPosition = new Vector3(0f, 0f, 1f);
		Set(levelSelect, "_fundo", background.GetComponent<tk2dSprite>());
		Set(levelSelect, "_collectionFundoVermelho", Collection("RedBackgrounds"));
		Set(levelSelect, "_collectionFundoAmarelo", Collection("YellowBackgrounds"));
		Set(levelSelect, "_botaoVoltarTela", Button(select, "ButtonBack", -8f, 4f));
		Button(select, "ButtonPrev", -8f, -4f);
		Button(select, "ButtonNext", 8f, -4f);
		for (int i = 1; i <= 10; i++)
		{
			// The badges form two rows of five. x = -6 + ((i - 1) % 5) * 3 gives -6, -3, 0, 3 and
			// 6; levels 1 to 5 sit at y 1.5 and levels 6 to 10 at y -1.5. For Level7, (7 - 1) % 5
			// = 1, which gives x -3 on the lower row.
			GameObject badge = Button(select, "Level" + i, -6f + (i - 1) % 5 * 3f, i <= 5 ? 1.5f : -1.5f);
			Text(badge, "Number", 0f, 0f);
			// The five state sprites overlap at one point below the number. LevelBadge is added
			// after them, so they already exist under the badge when it is attached.
			foreach (string part in new[] { "Lock", "3Stars", "2Stars", "1Stars", "0Stars" }) Sprite(badge, part, 0f, -0.4f);
			Add<LevelBadge>(badge);
		}
	}

	private static GameObject BuildLayer(LayerManager.Layers layer)
	{
		GameObject root = Engine.Prefab(layer.ToString());
		// Layers sit at z -2, in front of the HUD at -1 and the playfield at 0.
		root.transform.localPosition = new Vector3(0f, 0f, -2f);
		switch (layer)
		{
			case LayerManager.Layers.PopUp:
				PopUpBehaviour popUp = Add<PopUpBehaviour>(root);
				popUp.DescriptionTextObj = Text(root, "Description", 0f, 0.5f);
				popUp.ButtonRootObj = Button(root, "ButtonOk", 0f, -1.5f);
				popUp.ButtonTextObj = Text(popUp.ButtonRootObj, "ButtonText", 0f, 0f);
				break;
			case LayerManager.Layers.PopUp2Btn:
			// Both two-button layers get the same layout.
			case LayerManager.Layers.PopUp2BtnPremium:
				PopUp2BtnBehaviour popUp2 = Add<PopUp2BtnBehaviour>(root);
				popUp2.DescriptionTextObj = Text(root, "Description", 0f, 0.5f);
				popUp2.Button1RootObj = Button(root, "Button1", -2f, -1.5f);
				popUp2.Button1TextObj = Text(popUp2.Button1RootObj, "Button1Text", 0f, 0f);
				popUp2.Button2RootObj = Button(root, "Button2", 2f, -1.5f);
				popUp2.Button2TextObj = Text(popUp2.Button2RootObj, "Button2Text", 0f, 0f);
				break;
			case LayerManager.Layers.PreLoadingBlackAlpha:
				Add<PreLoadingBlackAlpha>(root);
				Sprite(root, "Black", 0f, 0f);
				break;
			case LayerManager.Layers.TutorialPopup:
				TutorialPopup tutorial = Add<TutorialPopup>(root);
				// The backgrounds are kept in TipoTutorial order, so value 1 (Tanque) maps to
				// index 0, TankTutorial. All three start inactive.
				GameObject[] backgrounds = { Sprite(root, "TankTutorial", 0f, 0f), Sprite(root, "HelicopterTutorial", 0f, 0f), Sprite(root, "AirplaneTutorial", 0f, 0f) };
				foreach (GameObject background in backgrounds) background.SetActive(false);
				Set(tutorial, "_fundosTutorial", backgrounds);
				Set(tutorial, "_botaoOk", Button(root, "ButtonOk", 0f, -3f));
				break;
			case LayerManager.Layers.BuyCompleteTrajectory:
			case LayerManager.Layers.BuyCompleteTrajectoryVideo:
				BuyCompleteTrajectory offer = Add<BuyCompleteTrajectory>(root);
				// These two start as "+" rather than empty, so Driver.Show, which skips empty text
				// meshes, lists them from the start.
				Set(offer, "_textMeshFreeVideoTrajectory", Text(root, "FreeTrajectories", -3f, 1f, "+"));
				Set(offer, "_textMeshTrajectoryPrice", Text(root, "TrajectoryPrice", 3f, 1f, "+"));
				// Only the video variant has the per-match button; both variants share the forever
				// and cancel buttons.
				if (layer == LayerManager.Layers.BuyCompleteTrajectoryVideo) Button(root, "BtnActivateForMatches", -3f, 0f);
				Button(root, "BtnActivateForever", 3f, 0f);
				Button(root, "BtnCancel", 0f, -3f);
				break;
			case LayerManager.Layers.CampaignAdvertisement:
				PropagandaPacoteFases ad = Add<PropagandaPacoteFases>(root);
				Set(ad, "_botaoNo", Button(root, "ButtonNo", 0f, -3f));
				Set(ad, "_botaoBuy", Button(root, "ButtonBuy", 3f, 0f));
				Set(ad, "_labelPreco", Text(root, "Price", 3f, 1f));
				Set(ad, "_oldBotaoBuy", Button(root, "OldButtonBuy", 3f, -1f));
				Set(ad, "_oldLabelPreco", Text(root, "OldPrice", 3f, -2f));
				// As with the campaign screen's group, the button lands at (-3, 0) and VideosLeft
				// at (-3, 1) in the layer.
				GameObject group = Child(root, "WatchVideoGroup", -3f, 0f);
				Set(ad, "_watchVideoGroup", group);
				Set(ad, "_botaoWatch", Button(group, "ButtonWatch", 0f, 0f));
				Set(ad, "_remainingVideosQuantityLabel", Text(group, "VideosLeft", 0f, 1f));
				break;
		}
		return root;
	}

	/// <summary>
	/// This resource is registered separately under its own name. BtnActivateForThisLevel takes the
	/// spot that BtnActivateForMatches has in the purchase layers, beside the same forever and
	/// cancel buttons.
	/// </summary>
	private static GameObject BuildActivateCompleteTrajectory()
	{
		GameObject root = Engine.Prefab("ActivateCompleteTrajectory");
		root.transform.localPosition = new Vector3(0f, 0f, -2f);
		Add<ActivateCompleteTrajectory>(root);
		Button(root, "BtnActivateForThisLevel", -3f, 0f);
		Button(root, "BtnActivateForever", 3f, 0f);
		Button(root, "BtnCancel", 0f, -3f);
		return root;
	}

	private static GameObject Shell(string name, float radius, GameObject effect)
	{
		GameObject shell = Engine.Prefab(name);
		// The shell's collider is a fixed 0.2 by 0.2; Radius, set next, is separate from it and
		// grows with the shell kind.
		Add<BoxCollider>(shell).size = new Vector3(0.2f, 0.2f, 1f);
		Projectile projectile = Add<Projectile>(shell);
		projectile.Radius = radius;
		Set(projectile, "mExplosionEffect", effect);
		Add<tk2dSprite>(shell);
		return shell;
	}

	private static GameObject BuildPause()
	{
		GameObject pause = Engine.Prefab("Pause");
		pause.transform.localPosition = new Vector3(0f, 0f, -2f);
		Add<Pause>(pause);
		Button(pause, "ButtonPlay", 0f, 1f);
		Button(pause, "ButtonHud", 0f, 0f);
		Button(pause, "ButtonSound", 0f, -1f);
		return pause;
	}

	private static GameObject BuildHud(GameObject pause)
	{
		GameObject hud = Engine.Prefab("HUD");
		hud.transform.localPosition = new Vector3(0f, 0f, -1f);
		// The pause prefab built in Register is handed to the HUD through mPause.
		Set(Add<HUD>(hud), "mPause", pause);
		Button(hud, "ButtonPause", 8f, 4.4f);
		Button(hud, "ButtonRestart", 6.5f, 4.4f);
		for (int i = 1; i <= 3; i++)
		{
			// x = -4.5 + 1.5 * i gives -3, -1.5 and 0 along the bottom. Each size button holds an
			// Unselected sprite that carries BlankButton.
			GameObject size = Button(hud, "ButtonSize" + i, -4.5f + 1.5f * i, -4.4f);
			Add<BlankButton>(Sprite(size, "Unselected", 0f, 0f));
		}
		foreach (string name in new[] { "BarraVerde", "BarraVermelha" })
		{
			// BarraVerde goes at x -4 with the Ally faction, and BarraVermelha at x 1 with Enemy.
			GameObject bar = Child(hud, name, name == "BarraVerde" ? -4f : 1f, 4.4f);
			Set(Add<SquadBar>(bar), "mType", name == "BarraVerde" ? SquadBar.Faction.Ally : SquadBar.Faction.Enemy);
			Sprite(bar, "Bar", 0f, 0f);
		}
		// -2.5 + 0.5 * i places Star1 to Star3 at x -2, -1.5 and -1.
		for (int i = 1; i <= 3; i++) Add<Star>(Sprite(hud, "Star" + i, -2.5f + 0.5f * i, 3.9f));
		return hud;
	}

	private static GameObject BuildEndLevel()
	{
		GameObject end = Engine.Prefab("EndLevel");
		end.transform.localPosition = new Vector3(0f, 0f, -2f);
		EndLevel endLevel = Add<EndLevel>(end);
		// -2 + i places Stars1 to Stars3 at x -1, 0 and 1.
		for (int i = 1; i <= 3; i++) Sprite(end, "Stars" + i, -2f + i, 1.5f);
		Button(end, "ButtonRetry", -2.5f, -2f);
		Button(end, "ButtonHud", 0f, -2f);
		Sprite(Button(end, "ButtonNext", 2.5f, -2f), "NextArrow", 0f, 0f);
		// NextDisabled and ButtonNext share the point (2.5, -2), but only ButtonNext has a
		// collider, so only it can take a tap.
		Sprite(Child(end, "NextDisabled", 2.5f, -2f), "NextGrey", 0f, 0f);
		endLevel.ShowMoreAppsGameObject = Button(end, "ButtonMoreGames", 6f, -4f);
		endLevel.DisableAdsGameobject = Button(end, "ButtonRemoveAds", -6f, -4f);
		return end;
	}

	/// <summary>One layout for every level: the cannon on the left, three allies behind it, and
	/// the enemies to the right (two soldiers, a tank, a helicopter and an airplane). The ground's
	/// top is at y = -0.5, where the complete trajectory's drawn path ends.</summary>
	private static void BuildLevel(int number, GameObject[] shells, GameObject effect, GameObject hud, GameObject endLevel)
	{
		// Centred at y -1.5 with a height of 2, the ground spans y -2.5 to -0.5 and, being 40
		// wide, x -20 to 20.
		GameObject ground = Root("Ground", typeof(BoxCollider));
		ground.transform.position = new Vector3(0f, -1.5f, 0f);
		ground.GetComponent<BoxCollider>().size = new Vector3(40f, 2f, 1f);

		GameObject cannon = Root("Cannon", typeof(Cannon));
		cannon.transform.position = new Vector3(-6f, 0f, 0f);
		Sprite(cannon, "Barrel", 0f, 0.3f);
		Child(cannon, "Hole", 0f, 0.6f);
		Set(cannon.GetComponent<Cannon>(), "mProjectiles", shells);
		Set(cannon.GetComponent<Cannon>(), "mFireEffect", effect);
		Set(cannon.GetComponent<Cannon>(), "mNumberOfShots", 5);

		GameObject shotsLeft = Root("NumBombas", typeof(tk2dTextMesh));
		shotsLeft.transform.position = new Vector3(-8f, -4.4f, -1f);
		GameObject label = Root("LevelLabel", typeof(GetLevel));
		label.transform.position = new Vector3(0f, 3.6f, -1f);

		// Soldiers stand at y -0.25 with a 0.5-high collider, so their bottom meets the ground top
		// at -0.5. The tank, at y -0.1 with the 0.8-high collider set below, also rests at -0.5.
		// The helicopter and airplane are placed in the air.
		GameObject[] units =
		{
			Unit<Soldier>("Ally1", -8.2f, -0.25f, Soldier.Faction.Ally),
			Unit<Soldier>("Ally2", -7.7f, -0.25f, Soldier.Faction.Ally),
			Unit<Soldier>("Ally3", -7.2f, -0.25f, Soldier.Faction.Ally),
			Unit<Soldier>("Enemy1", 1.5f, -0.25f, Soldier.Faction.Enemy),
			Unit<Soldier>("Enemy2", 2.5f, -0.25f, Soldier.Faction.Enemy),
			Unit<Tank>("Tank", 5f, -0.1f, Soldier.Faction.Enemy),
			Unit<Helicopter>("Helicopter", 0.5f, 1.5f, Soldier.Faction.Enemy),
			Unit<Airplane>("Airplane", 4f, 3f, Soldier.Faction.Enemy)
		};
		// The indexes 5, 6 and 7 follow the array order above, so reordering the units changes
		// which object each of these lines reads.
		Tank tank = units[5].GetComponent<Tank>();
		Transform tankRoot = units[5].transform.Find("Root");
		Set(tank, "_torre", Sprite(tankRoot.gameObject, "Turret", 0f, 0.3f).GetComponent<tk2dSprite>());
		// The Body sprite made by Unit is reused for _canhao; Turret and Base are added above and
		// below it.
		Set(tank, "_canhao", tankRoot.Find("Body").GetComponent<tk2dSprite>());
		Set(tank, "_base", Sprite(tankRoot.gameObject, "Base", 0f, -0.3f).GetComponent<tk2dSprite>());
		Set(tank, "_explosionEffect", effect);
		units[5].GetComponent<BoxCollider>().size = new Vector3(1f, 0.8f, 1f);

		Helicopter helicopter = units[6].GetComponent<Helicopter>();
		Set(helicopter, "mDirecao", 1); // Horizontal
		Set(helicopter, "mVel", -0.5f);
		// The helicopter starts at x 0.5, between its markers at x 0 and 1.
		Set(helicopter, "mPosicionadorMin", Marker("HelicopterMin", 0f, 1.5f));
		Set(helicopter, "mPosicionadorMax", Marker("HelicopterMax", 1f, 1.5f));
		Set(helicopter, "mExplosionEffect", effect);

		Airplane airplane = units[7].GetComponent<Airplane>();
		Set(airplane, "_velocidadeX", -0.25f);
		Set(airplane, "_multiplicadorY", 0.5f);
		Set(airplane, "_multiplicadorAngulo", 1f);
		// The airplane starts at x 4, between its markers at 3.5 and 4.5.
		Set(airplane, "_posicionadorMin", Marker("AirplaneMin", 3.5f, 3f));
		Set(airplane, "_posicionadorMax", Marker("AirplaneMax", 4.5f, 3f));
		Set(airplane, "_explosionEffect", effect);

		GameObject managers = Root("GameManager", typeof(GameManager));
		GameManager gameManager = managers.GetComponent<GameManager>();
		gameManager.mCurrentCannon = cannon.GetComponent<Cannon>();
		Set(gameManager, "mHUD", hud);
		Set(gameManager, "mEndLevel", endLevel);
		Set(gameManager, "mOneStarPercentage", 70f);
		Set(gameManager, "mTwoStarsPercentage", 80f);
		Set(gameManager, "mThreeStarsPercentage", 95f);
		// IndexOf gives -1 for levels outside TutorialLevels, so they get 0 (Nenhum). Level 2 is
		// at index 0 and gets 1 (Tanque), level 3 gets Helicoptero and level 4 gets Aviao.
		Set(gameManager, "_tipoTutorial", Array.IndexOf(TutorialLevels, number) + 1);
		// A new AimParabolaComponent instance is created each time a level scene is built.
		Set(managers.GetComponent<AimAssistant>(), "mParabolaComponent", ScriptableObject.CreateInstance<AimParabolaComponent>());
		GameObject score = Root("ScoreManager", typeof(ScoreManager));
		Set(score.GetComponent<ScoreManager>(), "mPointsPerEnemy", 10);
		Set(score.GetComponent<ScoreManager>(), "mCleanShotMultiplier", 2);

		// Units wake first: GameManager.Start counts the soldiers that registered in their Start.
		Activate(Camera(), ground, cannon, shotsLeft, label);
		Activate(units);
		Activate(managers, score);
	}

	/// <summary>
	/// Every unit, whatever its Soldier subtype, gets the same 0.4 by 0.5 collider and a Root child
	/// holding Body and Head sprites. BuildLevel then looks these up by name for the tank.
	/// </summary>
	private static GameObject Unit<T>(string name, float x, float y, Soldier.Faction faction) where T : Soldier
	{
		GameObject unit = Root(name, typeof(BoxCollider), typeof(T));
		unit.transform.position = new Vector3(x, y, 0f);
		unit.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.5f, 1f);
		Set(unit.GetComponent<T>(), "mType", faction);
		GameObject root = Child(unit, "Root", 0f, 0f);
		Sprite(root, "Body", 0f, 0f);
		Sprite(root, "Head", 0f, 0.2f);
		return unit;
	}

	/// <summary>
	/// Markers are created active and outside any root, so they exist as soon as the level builder
	/// runs.
	/// </summary>
	private static Transform Marker(string name, float x, float y)
	{
		GameObject marker = new GameObject(name);
		marker.transform.position = new Vector3(x, y, 0f);
		return marker.transform;
	}

	/// <summary>
	/// One prefab object carries both the collection and its data, linked through spriteCollection.
	/// </summary>
	private static tk2dSpriteCollection Collection(string name)
	{
		GameObject asset = Engine.Prefab(name);
		tk2dSpriteCollection collection = Add<tk2dSpriteCollection>(asset);
		collection.spriteCollection = Add<tk2dSpriteCollectionData>(asset);
		return collection;
	}

	/// <summary>
	/// Driver and IInputReceivable project touches through Camera.main. Only Menu, Tutorial and the
	/// level scenes build a camera here.
	/// </summary>
	private static GameObject Camera()
	{
		GameObject camera = Root("Main Camera", typeof(Camera));
		camera.transform.position = new Vector3(0f, 0f, -10f);
		return camera;
	}

	/// <summary>
	/// 44100 samples at 44100 Hz on one channel make a one-second clip; its name is what
	/// Driver.Show prints as the music.
	/// </summary>
	private static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

	/// <summary>A scene root, built inactive so its fields can be set before it wakes.</summary>
	private static GameObject Root(string name, params Type[] components)
	{
		GameObject root = new GameObject(name);
		root.SetActive(false);
		foreach (Type type in components) root.AddComponent(type);
		return root;
	}

	private static void Activate(params GameObject[] roots)
	{
		// Roots become active in the order they are passed.
		foreach (GameObject root in roots) root.SetActive(true);
	}

	private static GameObject Child(GameObject parent, string name, float x, float y)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		// x and y are local to the parent, so every offset passed to the helpers below is relative
		// to it.
		child.transform.localPosition = new Vector3(x, y, 0f);
		return child;
	}

	/// <summary>
	/// Buttons are matched by name. IInputReceivable finds them by name within its own tree, and
	/// Driver.Tap picks the newest active object with that name. Names like ButtonBack or ButtonOk
	/// can therefore repeat across prefabs, but a repeat inside one tree would share one registered
	/// action.
	/// </summary>
	private static GameObject Button(GameObject parent, string name, float x, float y)
	{
		GameObject button = Child(parent, name, x, y);
		// The collider is 1.2 by 0.6 and thin in z, centred on the button's local point.
		Add<BoxCollider>(button).size = new Vector3(1.2f, 0.6f, 0.1f);
		return button;
	}

	private static GameObject Sprite(GameObject parent, string name, float x, float y)
	{
		GameObject sprite = Child(parent, name, x, y);
		Add<tk2dSprite>(sprite);
		return sprite;
	}

	private static GameObject Text(GameObject parent, string name, float x, float y, string text = "")
	{
		GameObject label = Child(parent, name, x, y);
		// Texts default to empty, which Driver.Show leaves out until something sets them.
		Add<tk2dTextMesh>(label).text = text;
		return label;
	}

	private static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

	/// <summary>
	/// Fields are named by string, so a misspelt or renamed field is not caught at compile time.
	/// </summary>
	private static void Set(object target, string field, object value) => Engine.SetField(target, field, value);
}
