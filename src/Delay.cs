/*
 * Coroutine that waits the given number of seconds, then runs the optional callback; it does
 * nothing until it is started.
 */
using UnityEngine;
using System.Collections;
using System;

public class Delay : MonoBehaviour {

    public static IEnumerator Make(float delaySeconds, Action actionFinished = null) {
        yield return new WaitForSeconds(delaySeconds);
        if(actionFinished != null) actionFinished();
    }

}
