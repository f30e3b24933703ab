using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts down the respawn time on screen. SetData loads the duration from the entity's stats, and
/// Update shows the remaining whole seconds. Once shown, the panel hides itself when stats are
/// missing or the count reaches zero.
/// </summary>
public class RespawnTimer : Singleton<RespawnTimer>
{
	public Text Timer;
	private EntityStats _currentStats;
	private CanvasGroup _canvasGroup;
	private float _timer;
	private bool _enabled;

	private void Start()
	{
		_timer = 10f;
		_currentStats = null;
		_canvasGroup = GetComponent<CanvasGroup>();
		_enabled = true;
	}

	public void SetData(EntityStats stats)
	{
		_currentStats = stats;
		_timer = _currentStats.GetFluidEffect(EEntityFluidEffectType.RespawnTime).GetValue();
	}


	private void Update()
	{
		if ((_currentStats == null && _enabled) || _timer <= 0)
		{
			if (_enabled)
			{
				Hide();
			}
			return;
		}

		_timer-=Time.deltaTime;
		// Rounded up, so 2.3 seconds left shows 3.
		Timer.text = Mathf.Ceil(_timer).ToString();
		
	}

	 public void Hide()
	{
		_enabled = false;
		_timer = 10f;
		_currentStats = null;
		_canvasGroup.alpha = 0;
	}

	 public void Show()
	{
		_enabled = true;
		_canvasGroup.alpha = 1f;
	}
}
