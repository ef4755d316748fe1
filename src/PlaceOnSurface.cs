/*
 * Snaps the object onto the ground the same way as KeepOnSurface, but only once, in Start.
 */
using UnityEngine;

[System.Serializable]
public partial class PlaceOnSurface : MonoBehaviour
{
    public float RaycastOffset;
    public float PivotOffset;
    public LayerMask GroundLayer;

    public PlaceOnSurface()
    {
        RaycastOffset = 100;
    }

    public virtual void Start()
    {
        RaycastHit hit;
        if (Physics.Raycast(this.transform.position + Vector3.up * RaycastOffset, -Vector3.up, out hit, Mathf.Infinity, GroundLayer))
        {
            // Object at y 5, ground at y 2, RaycastOffset 100, PivotOffset 1: hit distance is 103,
            // so distance is 2 and the object ends at y 3.
            var distance = hit.distance - RaycastOffset - PivotOffset;
            this.transform.Translate(-Vector3.up * distance, Space.World);
        }
    }

    public virtual void Main()
    {
    }
}
