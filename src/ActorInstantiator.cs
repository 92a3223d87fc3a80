/*
 * Spawns every configured prefab under this object in Awake, stacked 100 units apart on the y axis
 * starting at 100. Each one is named by kind with separate two-digit counters, then tagged, and
 * only one of its player and AI controllers is left enabled. Example: Player, Npc, Npc give
 * Aircraft01 at y 100, Aircraft01AI at 200 and Aircraft02AI at 300. Counters from 10 on are not
 * zero-padded.
 */
using UnityEngine;
using System;

public class ActorInstantiator : MonoBehaviour
{
	#region public classes
	[Serializable]
	public class ActorRecord
	{
		#region public static enums
		public enum eType
		{
			Player,
			Npc
		};
		#endregion
		
		#region public fields
		public eType mType = eType.Player;
		public GameObject mActorPrefab = null;
		#endregion
	}
	#endregion

	#region public fields
	public ActorRecord[] mActorsToInstantiate = null;
	#endregion

	#region private methods
	void Awake()
	{
		int npcCount = 1;
		int playerCount = 1;

		for (int i = 0; i < mActorsToInstantiate.Length; ++i)
		{
			ActorRecord currActorRecord = mActorsToInstantiate[i];

			Vector3 instantiatePosition = new Vector3(0.0f, ((i + 1) * 100.0f), 0.0f);
			
			GameObject instance = Instantiate(currActorRecord.mActorPrefab, instantiatePosition, Quaternion.identity) as GameObject;
			instance.transform.parent = transform;
			instance.name = "Aircraft";
			if (currActorRecord.mType == ActorRecord.eType.Npc)
			{
				instance.name += ((npcCount < 10) ? ("0" + npcCount.ToString()) : (npcCount.ToString()));
				instance.name += "AI";
				instance.tag = "Npc";
				// Each prefab must carry both controller components, since one is switched off and
				// the other on.
				instance.GetComponent<PlayerPlaneController>().enabled = false;
				instance.GetComponent<AIPlaneController>().enabled = true;
				npcCount++;
			}
			else
			{
				instance.name += ((playerCount < 10) ? ("0" + playerCount.ToString()) : (playerCount.ToString()));
				instance.tag = "Player";
				instance.GetComponent<PlayerPlaneController>().enabled = true;
				instance.GetComponent<AIPlaneController>().enabled = false;
				playerCount++;
			}
		}
	}
	#endregion
}
