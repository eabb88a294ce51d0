/*
 * Editor-button tool that spawns random picks from a prefab list as children of this object. In
 * Cone mode each is launched with a random velocity inside a cone; in Scatter mode each is placed
 * on the local XZ plane with random yaw and scale. Each spawn is moved to layer 27, and a
 * coroutine restores its prefab's layer after turnOnCollisionsAfterSeconds. DeleteSpawns destroys
 * every child of this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FullInspector;

public class ObjectScatterTool : PSMonoBehaviour {
    //Cone effect
    public float velocity = 3f;

    [InspectorTooltip("Angle of the cone in degrees.")]
    public float angle = 45f;

    public int quantity = 10;

    [InspectorTooltip("Deviation from original scale. 0.1 means 90%-110%")]
    public float randomScale = 0.2f; //0.1 means 90%-110%

    public float turnOnCollisionsAfterSeconds = 2f;

    //Scatter
    public float initScale = 1f;
    public float randomScatterXZ = 0.2f;
    public float randomRotY = 1f;

    public enum SpawnMode { Cone, Scatter }
    public SpawnMode spawnMode;

    public List<GameObject> prefabs;


    [InspectorButton]
    void Spawn() {
        // These checks run before anything is spawned, so one prefab without a Rigidbody aborts
        // the whole batch.
        if (prefabs.Count == 0) {
            Debug.LogError("At least one prefab must be added");
            return;
        }

        //Check for rigidbody
        foreach(var prefab in prefabs) {
            if (prefab.GetComponent<Rigidbody>() == null) {
                Debug.LogError("The prefab " + prefab.name + " must have a rigidbody");
                return;
            }
        }

        
        // Maps each spawned instance to its prefab's layer, which TurnOnCollisions restores later.
        Dictionary<GameObject, int> objs = new Dictionary<GameObject, int>();

        if (spawnMode == SpawnMode.Cone) {
            int i = 0;
            while (i < quantity) {
                GameObject prefab = prefabs[UnityEngine.Random.Range(0, prefabs.Count)];

                var spawned = GameObject.Instantiate(prefab);
                objs.Add(spawned, prefab.layer);
                spawned.layer = 27; //UIInvisible

                var rb = spawned.GetComponent<Rigidbody>();

                spawned.transform.parent = transform;
                spawned.transform.localPosition = Vector3.zero;
                spawned.transform.localRotation = Quaternion.identity;
                // With randomScale 0.2, the uniform scale is drawn from 0.8 to 1.2.
                spawned.transform.localScale = Vector3.one * UnityEngine.Random.Range(1f - randomScale, 1f + randomScale);
                // The cone rotation tilts up by at most angle degrees toward a random heading.
                // This object's rotation then turns that direction into world space, and the
                // result is scaled by velocity.
                rb.velocity = transform.rotation * GetRandomInsideCone(angle) * Vector3.up * velocity;
                i++;
            }
        }

        if (spawnMode == SpawnMode.Scatter) {
            for (int i = 0; i < quantity; i++) {
                GameObject prefab = prefabs[UnityEngine.Random.Range(0, prefabs.Count)];

                var spawned = GameObject.Instantiate(prefab);
                objs.Add(spawned, prefab.layer);
                spawned.layer = 27; //UIInvisible

                spawned.transform.parent = transform;
                // Scatter mode sets no velocity; positions fall within plus or minus
                // randomScatterXZ on local X and Z, at local height 0.
                spawned.transform.localPosition = new Vector3(
                     1f * UnityEngine.Random.Range(-randomScatterXZ, randomScatterXZ),
                     0,
                     1f * UnityEngine.Random.Range(-randomScatterXZ, randomScatterXZ));
                var euler = spawned.transform.localEulerAngles;
                euler.y = UnityEngine.Random.Range(0f, 360f);
                spawned.transform.localEulerAngles = euler;
                spawned.transform.localScale = new Vector3(initScale, initScale, initScale) * UnityEngine.Random.Range(1f - randomScale, 1f + randomScale);
           }
        }

        // Spawns destroyed before the delay ends are skipped by the null check in
        // TurnOnCollisions.
        StartCoroutine(TurnOnCollisions(objs));
    }

    [InspectorButton]
    void DeleteSpawns() {
        foreach(Transform child in transform) {
            Destroy(child.gameObject);
        }
    }

    IEnumerator TurnOnCollisions(Dictionary<GameObject, int> objs) {
        yield return new WaitForSeconds(turnOnCollisionsAfterSeconds);

        foreach(var obj in objs) {
            if (obj.Key != null)
                obj.Key.layer = obj.Value;
        }
    }

    Quaternion GetRandomInsideCone(float conicAngle) {
        // Yaw is drawn from 0 to 360 and tilt from 0 to conicAngle degrees, each uniformly.
        return Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0, conicAngle));
    }
}
