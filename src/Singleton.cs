using UnityEngine;

/// <summary>
/// The scene's single T, made on a new GameObject when the scene has none.
/// </summary>
public static class Singleton<T> where T : MonoBehaviour {
    static T instance;

    public static T Instance {
        get {
            if (instance == null)
                instance = Object.FindObjectOfType<T>();
            if (instance == null)
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
            return instance;
        }
    }
}
