/*
 * Pages through the level badges of one campaign and loads the scene of the level the player
 * picks. Start registers click handlers for the page buttons, the back button and the ten Level
 * badges, then calls UpdateButtons and picks a background sprite from CampaignType. UpdateButtons
 * is the only place where the page state reaches the scene: it toggles the navigation buttons and
 * renumbers every badge, and each badge click reads that number when pressed. CampaignType must be
 * set before Start runs.
 */
using UnityEngine;

public class LevelSelect : IInputReceivable {
	private const string BUTTON_NEXT = "ButtonNext";
	private const string BUTTON_PREVIOUS = "ButtonPrev";
	// INDEXES MAXIMOS DOS SPRITES
	// TEVE QUE USAR ASSIM, 
	// POIS FORAM GERADOS EM TEMPO DE EXECUCAO
	private const uint LEVELS_PER_PAGE = 10;
	private const uint NUMBER_OF_PAGES = 2;
	private const int INDEX_SPRITE_VERMELHA = 18;
	private const int INDEX_SPRITE_AMARELA = 9;

	
	/// <summary>
	/// Zero-based page index. Next and Previous only appear where moving keeps the index within 0
	/// to NUMBER_OF_PAGES - 1.
	/// </summary>
	private uint mActualPageIndex = 0;


	public GameObject MainMenu;

	//hardcodes foram feitos pois o atlas eh gerado em tempo de execucao
	// se nao, seria possivel encontrar dinamicamente
 	[SerializeField]
	private tk2dBaseSprite _fundo = null;
	[SerializeField]
	private tk2dSpriteCollection _collectionFundoVermelho = null;
	[SerializeField]
	private tk2dSpriteCollection _collectionFundoAmarelo = null;

	[SerializeField]
	private GameObject _botaoVoltarTela = null;

	public Enums.InitialLevelNumberOfCampaign CampaignType { get; set; }

	// Use this for initialization
	void Start() {
		RegisterButtonAction(BUTTON_NEXT, (gameobject) => {}, (gameobject) => {
			SoundFxManager.Instance.PlayBotao();
			mActualPageIndex++;
			UpdateButtons();
		});
		
		RegisterButtonAction(BUTTON_PREVIOUS, (gameobject) => {}, (gameobject) => {
			PreviousOnClick();
			
		});
		
		RegisterButtonAction(_botaoVoltarTela.name, (gameobject) => {}, (gameobject) => {
			Voltar();
		});
		
		for (uint i = 1; i <= LEVELS_PER_PAGE; ++i) {
			RegisterButtonAction(string.Format("Level{0}", i), (gameobject) => {}, (gameobject) => {
				SoundFxManager.Instance.PlayBotao();
				
				// NumeroFase is read at click time, so it matches the page shown when the badge is
				// pressed. Any N other than 1 loads the scene named LevelN.
				var levelBadge = gameobject.GetComponent<LevelBadge>();
				
				// Tutorial e uma cena especial
				// com um nivel so
				if (levelBadge.NumeroFase == 1)
					Util.LoadScene("Tutorial");
				else Util.LoadScene(string.Format("Level{0}", levelBadge.NumeroFase));
				
				///FLURRY
				string eventName = "StartedLevel";
				var dict = new System.Collections.Generic.Dictionary<string, string>();
				// Logs the level's saved lock state with the start event.
				dict.Add("LevelLockState", SaveSystem.GetLevelState((int)levelBadge.NumeroFase).ToString());
				FlurryMultiplatformWrapper.LogEventWithParameters(eventName, dict, withTimer:false);
			});
		}

		// Numbers the badges and sets which buttons are visible for page 0 before any click.
		UpdateButtons();

		// Any other enum value leaves the background sprite unchanged.
		switch(CampaignType) {
		case Enums.InitialLevelNumberOfCampaign.Regular:
			_fundo.SetSprite(_collectionFundoVermelho.spriteCollection, INDEX_SPRITE_VERMELHA);
			break;
		case Enums.InitialLevelNumberOfCampaign.Yellow:
			_fundo.SetSprite(_collectionFundoAmarelo.spriteCollection, INDEX_SPRITE_AMARELA);
			break;
		}
	}

	private void UpdateButtons() {
		// The screen back button shows only on page 0, where Previous is hidden.
		_botaoVoltarTela.SetActive(mActualPageIndex == 0);
		
		transform.Find(BUTTON_PREVIOUS).gameObject.SetActive(mActualPageIndex != 0);
		transform.Find(BUTTON_NEXT).gameObject.SetActive(mActualPageIndex < (NUMBER_OF_PAGES-1));
		
		for (uint i = 1; i <= LEVELS_PER_PAGE; ++i) {
			var name = string.Format("Level{0}", i);
			var levelBadge = GameObject.Find(name).GetComponent<LevelBadge>();
			// Example: with a CampaignType value of 1, badge Level3 on page 1 gets 1 - 1 + 3 + 10
			// * 1 = 13. The first badge on page 0 gets the CampaignType value itself.
			levelBadge.NumeroFase = (uint)CampaignType - 1u + i + LEVELS_PER_PAGE * mActualPageIndex;
		}
	}
	
	private void Voltar() {
		SoundFxManager.Instance.PlayBotao();
		// Replaces this screen's layer with MainMenu.
		LayerManager.Instance.RemoveTopLayer();
		LayerManager.Instance.AddLayerOnTop(MainMenu, true);
	}
	
	private void PreviousOnClick() {
		SoundFxManager.Instance.PlayBotao();
		mActualPageIndex--;
		UpdateButtons();
	}
	
	/// <summary>
	/// On a later page, the back key steps one page back. On page 0 it leaves to MainMenu. It
	/// returns true in both cases.
	/// </summary>
	public override bool ExecuteAndBlockBackButtonEvent() {
		if (mActualPageIndex > 0) 
			PreviousOnClick();
		else
			Voltar();
		
		return true;
	}
}
