/*
 * Sets the render queue of the player's skinned mesh material to 3999 and switches its
 * _UsingGrayScale value: 0 for local-team players and 1 for all others. The value is applied in
 * Start and again whenever EnableShadow is set.
 */
using UnityEngine;

namespace Game
{
	public class PlayerSkin : MonoBehaviour
	{
		static Color Gray = new Color(0.63671875f, 0.63671875f, 0.63671875f, 1);
		
		private MatchPlayer player;
		private bool _EnableShadow;
		public bool EnableShadow
		{
			get 
			{
				return _EnableShadow;
			}
			set
			{
				_EnableShadow = value;
				UpdateMaterial();
			}
		}
		
		private void Awake()
		{
			transform.GetComponentInChildren<SkinnedMeshRenderer>().material.renderQueue = 3999;
			player = this.GetComponent<MatchPlayer>();
		}
		
		private void Start()
		{
			UpdateMaterial();
		}
		
		private void UpdateMaterial()
		{
			
			Material mat = GetComponentInChildren<SkinnedMeshRenderer>().material;
			
			if (Singleton<MatchData>.Instance.IsSelfTeam(player.PlayerID))
			{
				mat.SetFloat("_UsingGrayScale", 0);
			}
			else
			{
				mat.SetFloat("_UsingGrayScale",1);
			}
		}
	}
}
