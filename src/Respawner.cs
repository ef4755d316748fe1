/*
 * Gives access to the scene's single Respawner, found on first use. It spawns a fresh player from
 * a prefab at a spawn point, hands the camera the new body and destroys the old object.
 */
using UnityEngine;

public class Respawner : MonoBehaviour {

	private static Respawner instance;

	public static Respawner Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(Respawner)) as Respawner;
			}
			
			if (instance == null) {
				Debug.LogError("No instance of Respawner found in scene");
			}
			
			return instance;
		}
	}
	
	
	public GameObject playerPrefab;
	public Transform spawnPoint;
	
	void Start () 
	{
		if(playerPrefab == null)
		{
			Debug.LogError("playerPrefab not set");
		}
		
		if(spawnPoint == null)
		{
			Debug.LogError("Spawnpoint not set");
		}
	}
	
	public void Respawn(GameObject go, CameraController ca)
	{
		GameObject player = Instantiate(playerPrefab, spawnPoint.position, spawnPoint.rotation) as GameObject;
		
		// The camera is disabled while its target is replaced and enabled again once the new
		// PlayerStatistics is set.
		ca.enabled = false;
		
		PlayerStatistics newPlayerStats = player.GetComponentInChildren<PlayerStatistics>();
		
		if(newPlayerStats == null)
		{
			Debug.LogError("Something went wrong!");
		}
		
		ca.m_playerTorso = newPlayerStats;
		ca.enabled = true;
		
		// The old object is destroyed only after the camera points at the new body.
		Destroy(go);
	}
}
