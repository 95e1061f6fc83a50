/*
 * Draws a warning sector that follows a target player, 0.1 above it and facing the same way.
 * Outside a match it is hidden. Otherwise it is green when a local-team player is inside the
 * sector (angle 80, radius 2.5), red when one is merely within 2.5, and not drawn when none is.
 */
using UnityEngine;
using Game;

public class PlayerSector : MonoBehaviour {

	public int PlayerID = -1;
	public Transform Target;
	private MeshRenderer sectorRender;
	private Material sectorMat;
	
	private float WarnArea = 2.5f;
	private float WarnAngle = 80;
	
	void Awake()
	{
		sectorRender = transform.Find("GameObject/SectorMesh").GetComponent<MeshRenderer>();
		sectorMat = sectorRender.material;
	}
	
	public void SetTargetID(int playerid)
	{
		PlayerID = playerid;
		var p = MatchPlayerManager.instance.GetPlayer(playerid);
		if (p == null)
		{
			return;
		}
		// An unknown id leaves Target unchanged.
		Target = p.transform;
	}

	// Update is called once per frame
	void Update ()
	{
		if (Target == null)
		{
			return;
		}
		if (Singleton<MatchManager>.Instance.currentStatus == MatchStatus.OutMatch)
        {
        	sectorRender.gameObject.SetActive(false);
        	return;
        }
        sectorRender.gameObject.SetActive(true);
		transform.position = Target.position + new Vector3(0, 0.1f, 0);
		transform.forward = Target.forward;
		// Not drawn by default each frame; only a matching teammate re-enables it.
		sectorRender.enabled=false;
		
		var o = MatchPlayerManager.instance.Players;

		foreach(var p in o)
		{
			// The first local-team player that passes either test decides the colour, with the
			// sector test checked before the distance test.
			if (!Singleton<MatchData>.Instance.IsSelfTeam(p.PlayerID))
			{
				continue;
			}

			if (MatchUtil.PointInSector(p.transform.position, Target.position, Target.forward, WarnAngle, WarnArea))
			{
				sectorMat.SetColor ("_Color", Color.green);
				sectorRender.enabled=true;
				return;
			}

			float dist = Vector3.Distance(p.transform.position, Target.position);
			if (dist < WarnArea)
			{
				sectorMat.SetColor("_Color", Color.red);
				sectorRender.enabled=true;
				return;
			}
		}	
	}
}
