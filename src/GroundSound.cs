/*
 * Sets an AudioSource's pitch and volume every frame from the body's airspeed, its height above
 * ground and its spin, so the sound gets stronger with speed, closeness to the ground and
 * rotation.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class GroundSound : MonoBehaviour {
	
	public PlayerStatistics m_body;
	
	private AudioSource m_source;
	public float m_minPitch = 0.5f;
	public float m_gain = 1.0f;
	
	void Start()
	{
		m_source = GetComponent(typeof(AudioSource)) as AudioSource;
	}
	
	void Update()
	{
		float speedFactor = m_body.trueAirspeed/75.0f;
		// Maps altitude 0..100 to 1..0, so 25 m gives 0.75 and anything above 100 m gives 0.
		float groundFactor = (100.0f-Mathf.Clamp(m_body.altitude, 0.0f, 100.0f))/100.0f;
		float angularFactor = m_body.angularVelocity.magnitude/8.0f;
		
		m_source.pitch = 1.0f + angularFactor * speedFactor + groundFactor * speedFactor * 2.0f;
		m_source.volume = speedFactor*0.4f + (angularFactor + groundFactor) * speedFactor;
		
		m_source.volume *= m_gain;
	}
}
