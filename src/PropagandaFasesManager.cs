using UnityEngine;

public static class PropagandaFasesManager {
	private static readonly int[] NUMBER_OF_LEVELS_TO_SHOW = { 13, 18, 20 };

	public static bool TryToShow(Enums.InitialLevelNumberOfCampaign campaign) {
		// In the editor, the ad shows after any level so it can be tested.
		if (NUMBER_OF_LEVELS_TO_SHOW.Contains(Util.GetNumeroFase()) || Application.isEditor) {
			// mostra somente qd ganha a fase do destaque e se o elemento nao estiver locked
			if (!CampaignActivationManager.IsUnlocked(campaign)) { 
				var gameObject = LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.CampaignAdvertisement, true);
				
				var behaviour = gameObject.GetComponent<PropagandaPacoteFases>();
				behaviour.CampaignToAdvertise = campaign;
				// True only when the offer layer was pushed.
				return true;
			}
		}
		return false;
	}
}
