/*
 * Holds the cube surface drag curve. The static instance finds and caches the scene's DragManager
 * on first use, and logs an error and returns null if there is none.
 */
using UnityEngine;

public class DragManager : MonoBehaviour 
{
	private static DragManager m_instance = null;
	public static DragManager instance
	{
		get
		{
			if(!m_instance)
			{
				m_instance = FindObjectOfType(typeof(DragManager)) as DragManager;
			}
			if(!m_instance)
			{
				Debug.LogError("There is no DragManager in the scene!");
			}
			return m_instance;
		}
	}
	
	public AnimationCurve m_cubeSurfaceDragCurve;
	public AnimationCurve cube_surfaceDragCurve
	{
		get{ return m_cubeSurfaceDragCurve; }
	}
}
