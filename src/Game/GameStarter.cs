using UnityEngine;

namespace Game
{
	/// <summary>
	/// Entry component for the game; keeps the last awakened instance as the static accessor and
	/// owns the match container object.
	/// </summary>
	class GameStarter : MonoBehaviour
	{
		static private GameStarter _instance;
		public static GameStarter instance
		{
			get{ return _instance;}
		}

		GameObject _matchContainer;

		void Awake()
		{
			_instance = this;
			UnityAITookit.Init();

			gameObject.AddComponent<GameUpdater>();
		}

		/// <summary>
		/// Unity calls this when the object is destroyed: the toolkit that Awake set up is released.
		/// </summary>
		void OnDestroy()
		{
			UnityAITookit.Uninit();	
		}

		public void StartMatch()
		{
			_matchContainer = new GameObject("MatchUpdater");
			_matchContainer.AddComponent<MatchUpdater>();
		}

		public void EndMatch()
		{
			MatchPlayerManager.instance.Reset();

			Destroy(_matchContainer);
			_matchContainer = null;
		}

		public GameObject GetMatchContainer() { return _matchContainer;}
	}
}
