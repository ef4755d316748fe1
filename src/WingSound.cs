/*
 * Sets this wing's AudioSource pitch and volume each frame from airspeed, angle of attack and how
 * far open the wing is.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Wing))]
public class WingSound : MonoBehaviour {

	private Wing m_wing;
	private AudioSource m_source;
	public float m_minPitch = 0.5f;
	public float m_gain = 1.0f;
	
	void Start()
	{
		m_wing = GetComponent(typeof(Wing)) as Wing;
		m_source = GetComponent(typeof(AudioSource)) as AudioSource;
	}
	
	void Update()
	{
		float speedFactor = m_wing.trueAirspeed/75.0f;
		float angleFactor = Mathf.Abs(m_wing.alpha);
		// Angles past 90 fold back, so alpha 150 counts as 30 and becomes 0.33 after dividing by
		// 90.
		angleFactor = (angleFactor>90.0f? 180.0f-angleFactor:angleFactor);
		angleFactor /= 90.0f;
		float openFactor = m_wing.wingOpenFactor;
		
		
		// Starts at m_minPitch and grows with speed; angle adds only in proportion to the open
		// factor.
		m_source.pitch = m_minPitch + speedFactor*1.0f + (angleFactor*3.0f)*speedFactor*openFactor;
		m_source.volume = speedFactor*0.5f + angleFactor*0.5f*speedFactor*openFactor;
		
		m_source.volume *= m_gain;
	}
}
