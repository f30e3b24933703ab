/*
 * Shows its canvas group only while the focused player has the Trapped binary effect. The player
 * is captured when the game state becomes ClientReady, and the player's EntityStats is fetched
 * lazily in Update, so the group stays hidden for at least one frame after capture.
 */
using UnityEngine;

public class DeathDisconnectWarningText : MonoBehaviour
{
    private GameObject _focusedPlayer;
    private EntityStats _focusedStats;
    private CanvasGroup _canvasGroup;

    public void Awake()
    {
        Singleton<GameManager>.Instance.OnGameStateChange += OnGameStateChange;
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    private void OnGameStateChange(EGameState oldState, EGameState newState)
    {
        if (newState == EGameState.ClientReady)
        {
            _focusedPlayer = Singleton<GameManager>.Instance.FocusedPlayer;
        }
    }

    private void Update()
    {
        if (_focusedPlayer == null)
        {
            _canvasGroup.alpha = 0;
            return;
        }
        if (_focusedStats == null)
        {
            _canvasGroup.alpha = 0;
            _focusedStats = _focusedPlayer.GetComponent<EntityStats>();
            return;
        }
        _canvasGroup.alpha = _focusedStats.HasBinaryEffect(EEntityBinaryEffectType.Trapped) ? 1 : 0;
    }

    public void OnDestroy()
    {
        // Unsubscribes only when the GameManager singleton still exists.
        if (Singleton<GameManager>.HasInstance())
        {
            Singleton<GameManager>.Instance.OnGameStateChange -= OnGameStateChange;
        }
    }
}
