/*
 * Waits for the game to enter the Hosting state, lets 30 frames pass, then pauses the editor with
 * Debug.Break. The state-change handler is subscribed once, in Start.
 */
using UnityEngine;
using System.Collections;

public class NavmeshTester : MonoBehaviour {
    private void Start()
    {
        Singleton<GameManager>.Instance.OnGameStateChange += OnGameStateChange;
        Profiler.maxNumberOfSamplesPerFrame = -1;
    }

    private void OnGameStateChange(EGameState oldState, EGameState newState)
    {
        if (newState == EGameState.Hosting)
        {
            StartCoroutine(Pause());
        }
    }

    private IEnumerator Pause()
    {
        for (int i = 0; i < 30; i++)
        {
            yield return null;
        }
        Debug.Break();
    }
}
