/*
 * Central holder of the lift, drag, openness and side-factor curves that each Wing reads in Start.
 * The static instance finds and caches it, and logs an error when there is none.
 */
using UnityEngine;

public class WingManager : MonoBehaviour {
	private static WingManager m_instance;
	
	public AnimationCurve m_cLiftCurveWing;
	public AnimationCurve m_cLiftCurveTorso;
	public AnimationCurve m_wingOpenFactorCurve;
	public AnimationCurve m_cDragCurveWing;
	public AnimationCurve m_sideFactorCurve;	
	
	public static WingManager instance {
		get {
			if(!m_instance){
				m_instance = (WingManager)FindObjectOfType(typeof(WingManager));
			}
			if(!m_instance){
				Debug.LogError("No WingInfo instance found in scene!");
			}
			return m_instance;
		}
	}
}
