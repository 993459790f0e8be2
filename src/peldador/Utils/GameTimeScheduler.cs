using UnityEngine;

namespace peldador.Utils
{
	/// <summary>
	/// One object that survives scene loads, on which AsyncManager runs routines that have no owner.
	/// </summary>
	public class GameTimeScheduler : MonoBehaviour
	{
		public static GameTimeScheduler Instance
		{
			get;
			private set;
		}

		public static void Create()
		{
			if (Instance == null)
			{
				Instance = new GameObject("GameTimeScheduler").AddComponent<GameTimeScheduler>();
				DontDestroyOnLoad(Instance.gameObject);
			}
		}
	}
}
