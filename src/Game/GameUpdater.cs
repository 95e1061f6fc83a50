/*
 * Pumps NetManager.Update once per Unity fixed-timestep step.
 */
using UnityEngine;

namespace Game
{
	public class GameUpdater : MonoBehaviour
	{

		void FixedUpdate()
		{
			NetManager.instance.Update();
		}
	}
}
