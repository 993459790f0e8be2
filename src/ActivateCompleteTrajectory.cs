/*
 * Wires three popup buttons. One turns the trajectory on for this level and resets the level
 * losses to 0 of 3. One cancels and raises the loss target by two. One activates it permanently.
 * Each closes the top layer.
 */
using UnityEngine;

public class ActivateCompleteTrajectory : IInputReceivable
{
	// Use this for initialization
	void Start ()
	{
		RegisterButtonAction("BtnActivateForThisLevel",delegate {
		},delegate {
			EndLevel.mLevelLossesCurrentTarget = 3;
			EndLevel.mLevelLossesCurrentValue = 0;
			CompleteProjectileTrajectory.SetActiveForLevel(true);
			LayerManager.Instance.RemoveTopLayer();
		});

		RegisterButtonAction("BtnCancel",delegate {
		},delegate {
			EndLevel.mLevelLossesCurrentTarget += 2;
			LayerManager.Instance.RemoveTopLayer();
		});

		RegisterButtonAction("BtnActivateForever",delegate {
		},delegate {
			CompleteProjectileTrajectory.ActivateForever();
			LayerManager.Instance.RemoveTopLayer();
		});
	}
}
