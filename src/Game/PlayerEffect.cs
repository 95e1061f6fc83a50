/*
 * Gives a match player a ground marker taken from the object pool in Start, with one prefab for
 * the local player, one for teammates and one for opponents. LateUpdate keeps the marker under the
 * player. For the local player it also turns the Arrow child to the player's facing and tints the
 * marker DISTURB while any opponent is within 2.5 units, and NORMAL otherwise. OnDestroy returns
 * the marker to the pool.
 */
using UnityEngine;

namespace Game
{
	public class PlayerEffect : MonoBehaviour 
	{
		private MatchPlayer player;
		
		private GameObject PlayerSign;
		
		private Transform PlayerArrow;

        private MeshRenderer[] PlayerRenders;

		private bool isSelf=false;
		private float WarnArea=2.5f;

        static string SelfCircle0 = "Fx/ftboll_glow_1";
        static string TeamCircle  = "Fx/ftboll_glow_4";
        static string OpponentCircle = "Fx/ftboll_glow_3";

        static Color NORMAL   = new Color(0.53125f,    0.453125f, 0, 0.60546875f);
        static Color DISTURB  = new Color(0.48046875f, 0.06640625f, 0, 0.60546875f);
		void Awake()
		{
			player = GetComponent<MatchPlayer>();
		}
		
		void Start()
		{
			if (PlayerSign != null)
			{
				return;
			}
		
			isSelf=false;
			if (Singleton<MatchData>.Instance.IsSelf(player.PlayerID))
			{
				PlayerSign = Singleton<ResMgr>.Instance.GetObjInstance(SelfCircle0, 0);
				PlayerArrow = PlayerSign.transform.Find("Arrow");
				isSelf=true;
			}
			else if (Singleton<MatchData>.Instance.IsSelfTeam(player.PlayerID))
			{
				PlayerSign = Singleton<ResMgr>.Instance.GetObjInstance(TeamCircle, 0);
			}
			else
			{
				PlayerSign = Singleton<ResMgr>.Instance.GetObjInstance(OpponentCircle, 0);
			}

            // Renderers are cached once for SetMatColor.
            PlayerRenders = PlayerSign.GetComponentsInChildren<MeshRenderer>();

		}

		void LateUpdate()
		{
			UpdateSign ();

			// LateUpdate runs after every Update, so the marker uses the player's position after
			// this frame's updates.
			PlayerSign.transform.position = player.transform.position;

			if (PlayerArrow != null)
			{
				PlayerArrow.forward = player.transform.forward;
			}
		}

        private void UpdateSign()
        {
            // Only the local player's marker changes colour.
            if (!isSelf)
            {
                return;
            }

            var o = MatchPlayerManager.instance.Players;

            foreach (var p in o)
            {
                if (Singleton<MatchData>.Instance.IsSelfTeam(p.PlayerID))
                {
                    continue;
                }

                float dist = Vector3.Distance(p.transform.position, transform.position);
                // The first opponent closer than WarnArea decides the colour; no further players
                // are checked.
                if (dist < WarnArea)
                {
                    SetMatColor(DISTURB);
                    return;
                }
            }

            SetMatColor(NORMAL);
        }

        private void SetMatColor(Color c)
        {
           foreach(var r in PlayerRenders)
           {
                // Reading material gives each renderer its own material instance, so only this
                // marker is tinted; _TintColor is preferred, and _Color is used when it is
                // missing.
                if (r.material.HasProperty("_TintColor"))
                {
                    r.material.SetColor("_TintColor", c);
                }
                else if (r.material.HasProperty("_Color"))
                {
                    r.material.SetColor("_Color", c);
                }
           }
        }
		
		private void PlayEffect(string effectname, float lifetime)
		{
			// The effect comes from the pool with the given lifetime and is placed at the player's
			// position.
			GameObject o = Singleton<ResMgr>.Instance.GetObjInstance(effectname, lifetime);
			o.transform.position = transform.position;
		}
		
		public void UpdatePlayerInfo()
		{
			PlayEffect ("FX/ftboll_on",0.6f);
		}


		void OnDestroy()
		{
			// Hands the marker back to the pool.
			Singleton<ResMgr>.Instance.RecycleObjInstance(PlayerSign);
		}
	}
}
