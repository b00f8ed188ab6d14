/*
 * Fills the slider for a fixed two seconds, then loads the main menu scene asynchronously with
 * activation held back. Load progress is mapped onto the last 0.2 of the slider, and activation is
 * released once loading reaches 0.9.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class LoadingSceneUI : MonoBehaviour
{
    [SerializeField]
    Slider slider;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(LoadGame());
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator LoadGame()
    {
        // start with 2s minimum loading
        slider.maxValue = 2.2f;
        while(slider.value < 2f)
        {
            slider.value += Time.deltaTime;
            yield return null;
        }

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("MainMenuScene");
        asyncLoad.allowSceneActivation = false;

        while (asyncLoad.isDone == false)
        {
            // Progress 0.5 shows as 2.1 on a slider whose maximum is 2.2.
            slider.value = 2 + 0.2f * asyncLoad.progress;
            // While activation is held back, Unity stops reporting progress at 0.9.
            if (asyncLoad.progress >= 0.9f)
            {
                slider.value = slider.maxValue;
                yield return null;
                asyncLoad.allowSceneActivation = true;
            }

            yield return null;
        }
    }
}
