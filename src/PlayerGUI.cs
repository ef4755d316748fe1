/*
 * Draws a two-box text overlay each GUI pass, showing the body's flight values read from
 * PlayerStatistics and its Rigidbody.
 */
using System;
using UnityEngine;

/// <summary>
/// Player GUI.
/// </summary>
public class PlayerGUI : MonoBehaviour 
{
	public PlayerStatistics m_playerStats;
	public PlayerController m_controller;
	
	/// <summary>
	/// Raises the GUI event.
	/// </summary>
	private void OnGUI()
	{
		GUILayout.BeginVertical();
		GUILayout.Space(8);
		GUILayout.BeginHorizontal();
		GUILayout.Space(12);
		GUILayout.BeginVertical(GUI.skin.box);
		GUILayout.Label(String.Format("Angle of Attack: {0:0} deg", m_playerStats.angleOfAttack));
		GUILayout.Label(String.Format("Glide Ratio: {0:0.0}", m_playerStats.glideRatio));
		// Multiplying by 3.6 turns m/s into km/h, so 25 m/s shows as 90.
		GUILayout.Label(String.Format("Speed: {0:0} Km/h", m_playerStats.rigidbody.velocity.magnitude * 3.6f));
		// Negated, so descent reads as a positive number.
		GUILayout.Label(String.Format("Vertical Speed: {0:0} m/s", -m_playerStats.rigidbody.velocity.y));
		GUILayout.EndVertical();
		GUILayout.BeginVertical(GUI.skin.box);
		GUILayout.Label(String.Format("Altitude: {0:0}m", m_playerStats.altitude));
		// The figure labeled Sea Level is the world y position; Altitude is the ray distance down
		// to the nearest surface.
		GUILayout.Label(String.Format("Sea Level: {0:0}m", m_playerStats.seaLevel));
		GUILayout.EndVertical();
		GUILayout.Space(12);
		GUILayout.EndHorizontal();
		GUILayout.Space(8);
		GUILayout.EndVertical();
	}
}
