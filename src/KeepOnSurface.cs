/*
 * Every frame, moves the object vertically so its pivot sits PivotOffset above the first
 * GroundLayer hit straight below it.
 */
using UnityEngine;

[System.Serializable]
public partial class KeepOnSurface : MonoBehaviour
{
    public float RaycastOffset;
    public float PivotOffset;
    public LayerMask GroundLayer;

    public KeepOnSurface()
    {
        RaycastOffset = 100;
    }

    public virtual void Update()
    {
        RaycastHit hit;
        // The ray starts RaycastOffset above the object, so ground up to that height above it is
        // still found and the object is lifted onto it.
        if (Physics.Raycast(this.transform.position + Vector3.up * RaycastOffset, -Vector3.up, out hit, Mathf.Infinity, GroundLayer))
        {
            var distance = hit.distance - RaycastOffset - PivotOffset;
            this.transform.Translate(-Vector3.up * distance, Space.World);
        }
    }

    public virtual void Main()
    {
    }
}
