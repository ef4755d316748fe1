// A plain stand-in for the third-party cloud renderer: it holds the values that the renderer would
// draw the cloud from, and draws nothing.
using UnityEngine;

public class CS_Cloud : MonoBehaviour
{
	public float Fading = 1;
	public float ShadingGroupInfluence = 1;
}
