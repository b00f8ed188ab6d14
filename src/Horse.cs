/*
 * Drives a lathe part that slides left at constant speed while its handle spins, until it touches
 * the collider named Cylinder; then it stops, becomes kinematic, drops its sphere collider, sets
 * the shared Grabbed flag and messages the receiver.
 */
using UnityEngine;

public class Horse : MonoBehaviour {

    public GameObject eventReceiver;
    public string functionName = "OnClosed";

    Rigidbody rigidbodyLatheHorse;
    MeshRenderer rendererLatheHorseHandle;
    Collider colliderSphere;
    bool moveHorseToWorkpiece = true;

    public static bool Grabbed { get; private set; }

    void Start() {
        // Grabbed is static, so each new instance resets it for all of them.
        Grabbed = false;
        rigidbodyLatheHorse = transform.GetComponent<Rigidbody>();
        rendererLatheHorseHandle = Helper.FindTransform(transform, "LatheHorseHandle").GetComponent<MeshRenderer>();
        colliderSphere = transform.GetComponent<SphereCollider>();
    }

    private void Update() {
        if (!moveHorseToWorkpiece) return;
        // 3600 * 0.5 is 1800 degrees per second, or five turns, about the handle's bounds center
        // on the world X axis.
        rendererLatheHorseHandle.transform.RotateAround(rendererLatheHorseHandle.bounds.center, Vector3.right, 3600 * Time.deltaTime * 0.5f);
    }

    void FixedUpdate() {
        if(!moveHorseToWorkpiece) {
            rigidbodyLatheHorse.velocity = Vector3.zero;
            return;
        }
        // Writing velocity on every physics step holds the slide at 0.3 units per second whatever
        // it bumps into.
        rigidbodyLatheHorse.velocity = Vector3.left * 0.3f;
    }

    void OnCollisionEnter(Collision col) {
        // Once any instance has latched, every later collision is ignored.
        if (Grabbed || !moveHorseToWorkpiece) return;
        if(col.collider.name != "Cylinder") return;
        moveHorseToWorkpiece = false;
        rigidbodyLatheHorse.isKinematic = true;
        Destroy(colliderSphere);
        Grabbed = true;
        if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) {
            eventReceiver.SendMessage(functionName, null, SendMessageOptions.DontRequireReceiver);
        }
    }
}
