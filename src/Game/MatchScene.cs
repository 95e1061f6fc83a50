/*
 * Manages the match's scene decorations: team buildings, the sector marker on a chosen player,
 * attack and defend arrows, and dust and speed effects. The first Start finds the buildings,
 * instantiates the markers and subscribes to match events; every Start then hides the markers,
 * orients the arrows and their offsets by home or away, updates the buildings, and shows the
 * attack arrow briefly. Update, called each playing frame, keeps the defend arrow beside the self
 * player while InBeattack holds, and the event handlers spawn effects at the acting player.
 */
using UnityEngine;
using System;
using TsiU;

namespace Game
{
    public class MatchScene : Singleton<MatchScene>
    {
        private GameObject[] HomeObj; //home team's building
        private GameObject[] AwayObj;//away team's building
        private PlayerSector PlayerSectorObj;  //the sector light of selected boy.
        private GameObject DefendArrowObj; //the arrow indicatoring that u are under attck
        private GameObject AttackArrowObj; //the arrow showing the attack direction

        private Vector3 DefendOffset; //the arrow's relative position
        private Vector3 AttackOffset; //the arrow's relative position

        /// <summary>
        /// Resource paths passed to ResMgr.GetObjInstance when the markers and effects are created.
        /// </summary>
        private string SMOKENAME = "Fx/ftboll_smoke2";
        private string SPEEDNAME = "Fx/ftboll_speed";
        private string SECTORNAME = "Fx/PlayerSector";
        private string ATTACKNAME = "Fx/ftboll_jt_01";
        private string DEFENDNAME = "Fx/ftboll_jt_02";
        public MatchScene()
        {
        }

        public void Start()
        {

            // HomeObj doubles as the first-run flag, so lookups, instantiation and event
            // subscription happen once and repeated Start calls do not attach handlers twice.
            if (HomeObj == null)
            {
                // GameObject.Find returns null for a missing name; ShowBuilding skips null
                // entries.
                GameObject a = GameObject.Find("Box001_Home");
                GameObject b = GameObject.Find("Box003_Home");
                GameObject c = GameObject.Find("Box006_Home");

                HomeObj = new GameObject[] { a, b, c };

                // No away objects are collected, so the away loops in ShowBuilding have nothing to
                // change.
                AwayObj = new GameObject[] { };

                PlayerSectorObj = Singleton<ResMgr>.
                    Instance.GetObjInstance(SECTORNAME, 0).AddComponent<PlayerSector>();

                DefendArrowObj = Singleton<ResMgr>.Instance.GetObjInstance(DEFENDNAME, 0); //the arrow indicatoring that u are under attck
                AttackArrowObj = Singleton<ResMgr>.Instance.GetObjInstance(ATTACKNAME, 0); //the arrow showing the attack direction

                Singleton<MatchEventDispatcher>.Instance.AttachEvent(MatchEventKey.Pass, OnPass);
                Singleton<MatchEventDispatcher>.Instance.AttachEvent(MatchEventKey.Shoot, OnShoot);
                Singleton<MatchEventDispatcher>.Instance.AttachEvent(MatchEventKey.SlidingTackle, OnTackle);
                Singleton<MatchEventDispatcher>.Instance.AttachEvent(MatchEventKey.Dash, OnDash);
                Singleton<MatchEventDispatcher>.Instance.AttachEvent(MatchEventKey.SkillDribble, OnSkillDribble);
                Singleton<MatchEventDispatcher>.Instance.AttachEvent(MatchEventKey.AnimationChange, OnAnimChange);
            }

            // Runs on every Start, so the sector and both arrows begin hidden each match.
            PlayerSectorObj.gameObject.SetActive(false);

            AttackArrowObj.SetActive(false);
            DefendArrowObj.SetActive(false);

            // As home, both arrows are yawed 180 degrees, the attack arrow sits 5 units toward +z
            // of the player and the defend arrow 5 toward -z; as away, the yaw is 0 and the signs
            // swap.
            if (Singleton<MatchData>.Instance.IsHome)
            {
                AttackArrowObj.transform.rotation = Quaternion.Euler(0, 180, 0);
                DefendArrowObj.transform.rotation = Quaternion.Euler(0, 180, 0);
                DefendOffset = new Vector3(0, 0, -5);
                AttackOffset = new Vector3(0, 0, 5);
            }
            else
            {
                AttackArrowObj.transform.rotation = Quaternion.Euler(0, 0, 0);
                DefendArrowObj.transform.rotation = Quaternion.Euler(0, 0, 0);
                DefendOffset = new Vector3(0, 0, 5);
                AttackOffset = new Vector3(0, 0, -5);
            }

            ShowBuilding(Singleton<MatchData>.Instance.IsHome);
            ShowAttackArrow();
        }

        public void ShowBuilding(bool ishome)
        {
            // True hides the home objects and shows the away list; false does the reverse,
            // skipping null entries either way.
            if (ishome)
            {
                foreach (GameObject go in HomeObj)
                {
                    if (go == null)
                    {
                        continue;
                    }

                    go.SetActive(false);
                }

                foreach (GameObject go in AwayObj)
                {

                    if (go == null)
                    {
                        continue;
                    }
                    go.SetActive(true);
                }
            }
            else
            {
                foreach (GameObject go in HomeObj)
                {
                    if (go == null)
                    {
                        continue;
                    }
                    go.SetActive(true);
                }

                foreach (GameObject go in AwayObj)
                {
                    if (go == null)
                    {
                        continue;
                    }

                    go.SetActive(false);
                }
            }
        }

        public void Update(float gameTime, float deltaTime)
        {
            // The arrow is repositioned every frame so it follows the self player at DefendOffset.
            if (MatchUtil.InBeattack())
            {
                DefendArrowObj.SetActive(true);
                Transform trans = MatchPlayerManager.instance.SelfPlayer.transform;
                DefendArrowObj.transform.position = trans.position + DefendOffset;
            }
            else
            {
                DefendArrowObj.SetActive(false);
            }
        }

        public void UpdateSector(int playerid)
        {
            // A negative id or an id for which IsSelfTeam is true hides the marker; any other id
            // becomes the sector's target and shows it.
            if (playerid >= 0)
            {
                if (Singleton<MatchData>.Instance.IsSelfTeam(playerid))
                {
                    PlayerSectorObj.gameObject.SetActive(false);
                }
                else
                {
                    MatchPlayer player = MatchPlayerManager.instance.GetPlayer(playerid);
                    PlayerSectorObj.SetTargetID(playerid);

                    PlayerSectorObj.gameObject.SetActive(true);
                }
            }
            else
            {
                PlayerSectorObj.gameObject.SetActive(false);
            }
        }

        private void OnPass(MatchEventData data)
        {
        }

        private void OnShoot(MatchEventData data)
        {
        }

        private void OnTackle(MatchEventData data)
        {
        }

        private void OnDash(MatchEventData data)
        {
            PlayDash(data);
        }

        private void OnSkillDribble(MatchEventData data)
        {
            PlayDust(data);
        }

        // 用动作索引来触发特效, 这里需要根据动作类型来获得
        // 索引, 检查是否与特效索引类型一样, 然后再播放相关特效

        private void OnAnimChange(MatchEventData data)
        {
            string[] anim_type;
            anim_type = ConfigManager.GetAnimationType(data.val1);

            // A null type list for val1 plays nothing.
            if (anim_type != null)
            {
                if (Array.IndexOf(anim_type, ActionHandleType.Shoot.ToString()) >= 0)
                {
                    PlayDust(data);
                }
                else if (Array.IndexOf(anim_type, ActionHandleType.Pass.ToString()) >= 0)
                {
                    PlayDust(data);
                }
                else if (Array.IndexOf(anim_type, ActionHandleType.Tackle.ToString()) >= 0)
                {
                    PlayDust(data);
                }
            }
        }


        private void PlayDust(MatchEventData data)
        {
            GameObject dust = Singleton<ResMgr>.Instance.GetObjInstance(SMOKENAME, 2);

            // Placed at the acting player named by val0, 0.1 above its position and facing the
            // player's forward.
            MatchPlayer player = MatchPlayerManager.instance.GetPlayer(data.val0);
            dust.transform.position = player.transform.position + new Vector3(0, 0.10f, 0);
            dust.transform.forward = player.transform.forward;
        }

        private void PlayDash(MatchEventData data)
        {
            GameObject dust = Singleton<ResMgr>.Instance.GetObjInstance(SPEEDNAME, 0.5f);

            //跟随目标
            if (dust.GetComponent<FollowUtil>() == null)
            {
                dust.AddComponent<FollowUtil>();
            }
            MatchPlayer player = MatchPlayerManager.instance.GetPlayer(data.val0);

            dust.transform.position = player.transform.position;
            dust.transform.forward = player.transform.forward;

            FollowUtil util = dust.GetComponent<FollowUtil>();
            util.Target = player.transform;
            util.enabled = true;
        }

        public void ShowAttackArrow()
        {
            AttackArrowObj.SetActive(true);
            // The arrow is placed once, at the player's position when shown, and does not follow
            // afterwards.
            Vector3 pos = MatchPlayerManager.instance.SelfPlayer.transform.position;
            AttackArrowObj.transform.position = pos + AttackOffset;

            GameCenter.instance.StartCoroutine(HideAttackArrow());
        }

        System.Collections.IEnumerator HideAttackArrow()
        {
            // WaitForSeconds counts scaled time, so a lower timeScale keeps the arrow visible
            // longer.
            yield return new WaitForSeconds(2.5f);
            AttackArrowObj.SetActive(false);
        }

        public void Clear()
        {
            // Hides only the sector marker; the arrows and buildings keep their state.
            PlayerSectorObj.gameObject.SetActive(false);
        }
    }
}
