/*
 * A static entry point whose body performs no work.
 */
using UnityEngine;

public class PlatformSpecific {

	public static void Execute() {
	}

}
