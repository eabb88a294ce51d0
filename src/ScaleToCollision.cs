/*
 * Every frame, stretches and tilts this object toward the first map hit straight ahead, capped at
 * 100. The ray starts 1.5 units up and follows the parent's heading.
 */
using UnityEngine;

public class ScaleToCollision : MonoBehaviour {

	// Update is called once per frame
	void Update () {
        Ray ray = new Ray(transform.position + Vector3.up * 1.5f, Quaternion.Euler(0, transform.parent.rotation.eulerAngles.y, 0) * Vector3.forward);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 100, Layers.Map.layerMask)) {
            Vector3 delta = hit.point - (transform.position);
            // Pitch is -atan2(height, horizontal distance); for delta (3, 4, 0) that is about -53
            // degrees.
            transform.localRotation = Quaternion.Euler(-1 * Mathf.Atan2(delta.y, Mathf.Sqrt((delta.x*delta.x)+(delta.z*delta.z))) * Mathf.Rad2Deg,0,0); 
            transform.localScale = new Vector3(3f, delta.magnitude / transform.parent.lossyScale.x, 1);
        }
        else {
            transform.localRotation = Quaternion.identity;
            transform.localScale = new Vector3(3f, 100, 1);
        }
	}
}
