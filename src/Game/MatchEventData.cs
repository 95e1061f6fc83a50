/*
 * Payload for match events; GoalCut puts the scorer id in val0 and the team id in val1.
 */
using UnityEngine;

namespace Game
{
	public class MatchEventData
	{
		public Vector3 pos0;
		public int val0;
		public int val1;
		public string msg0;

		public MatchEventData()
		{
			
		}
	}
}
