using UnityEngine;

public class CameraController : MonoBehaviour
{
	public static CameraController main;
	
	public PlayerStatistics m_playerTorso;
	public Vector3 m_offset = new Vector3(0f, 2f, -6f);
	
	void Awake()
	{
		main = this;
	}
	
	/// <summary>
	/// Stands at the torso plus the offset and looks at the torso.
	/// </summary>
	void LateUpdate()
	{
		if(!m_playerTorso) return;
		transform.position = m_playerTorso.transform.position + m_offset;
		transform.rotation = Quaternion.LookRotation(m_playerTorso.transform.position - transform.position, Vector3.up);
	}
}
