using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Moves its camera between fixed viewpoints.
/// </summary>
public class CameraHelper : MonoBehaviour {
    public Transform[] positions;

    /// <summary>
    /// Coroutine body: glides to positions[positionIndex] over the given seconds, then calls finished.
    /// </summary>
    public IEnumerator Move(float seconds, int positionIndex, Action finished) {
        Vector3 startPosition = transform.position;
        Quaternion startRotation = transform.rotation;
        Transform target = positions[positionIndex];

        for (float elapsed = 0; elapsed < seconds; elapsed += Time.deltaTime) {
            transform.position = Vector3.Lerp(startPosition, target.position, elapsed / seconds);
            transform.rotation = Quaternion.Lerp(startRotation, target.rotation, elapsed / seconds);
            yield return null;
        }

        transform.position = target.position;
        transform.rotation = target.rotation;
        if (finished != null) finished();
    }
}
