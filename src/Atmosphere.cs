using UnityEngine;

public class Atmosphere : MonoBehaviour
{
	private static Atmosphere m_instance;
	
	public Vector3 m_windVelocity = Vector3.zero;
	public float m_seaLevelAirDensity = 1.225f;
	
	/// <summary>
	/// Finds the scene instance on first use and caches it; logs an error and returns null when
	/// there is none.
	/// </summary>
	public static Atmosphere instance {
		get {
			if(!m_instance){
				m_instance = (Atmosphere)FindObjectOfType(typeof(Atmosphere));
			}
			if(!m_instance){
				Debug.LogError("No Atmosphere instance found in scene!");
			}
			return m_instance;
		}
	}
	
	public Vector3 WindVelocityAt(Vector3 position)
	{
		return m_windVelocity;
	}
	
	/// <summary>
	/// The air thins with height above sea level, to 1/e of the sea-level density at 8500 m.
	/// </summary>
	public float AirDensityAt(Vector3 position)
	{
		return m_seaLevelAirDensity * Mathf.Exp(-position.y / 8500f);
	}
}
