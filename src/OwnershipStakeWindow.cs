/*
 * Interaction window for a territory ownership stake. OnTargetSet binds the stake's storage and
 * change callback, and each Update while open redraws timers and button labels from the stake.
 * While the stake has time left before deauthorisation it shows the next-resource and timeout
 * bars; once that time goes negative it shows only a destruction countdown. Renaming takes two
 * steps: BeginTerritoryNameEdit focuses the input, and Update commits the name as soon as focus
 * leaves it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OwnershipStakeWindow : InteractionWindowBase<OwnershipStakeWindow>
{
	/// <summary>
	/// Null between interactions; Update closes the window when it is null.
	/// </summary>
	private OwnershipStakeClient _stake;

	public override string WindowName
	{
		get { return "OwnershipStakeWindow"; }
	}

	public Text AuthorizedPlayersLabel;

	public Text TerritoryName;

	public InputField TerritoryNameEdit;
	private CanvasGroup _territoryNameEditCanvasGroup;
	private LocalizedTerm _authTerm;
	private LocalizedTerm _deauthTerm;
	private LocalizedTerm _spawnTerm;
	private LocalizedTerm _despawnTerm;
	public Scrollbar Scrollbar;

	public Button AuthButton;
	private Text _authButtonText;
	public Button SpawnButton;
	private Text _spawnButtonText;
	/// <summary>
	/// True from BeginTerritoryNameEdit until ChangeTerritoryName runs.
	/// </summary>
	private bool _updatingName;
	public ItemSlot AmberSlot;
	
	public Slider NextResourceSlider;
	public Text NextResourceText;
	public Image NextResourceFill;

	public Slider TimeoutSlider;
	public Text TimeoutText;
	public Image TimeoutFill;

	public Slider DestroySlider;
	public Text DestroyText;
	public Color GoodTimeoutColor;
	public Color BadTimeoutColor;

	public RectTransform DeauthBarMarker;
	public RectTransform DeauthBar;
	public GameObject UIContainer;

	protected override void Initialise()
	{
		_authTerm = new LocalizedTerm("UI/Authorize");
		_deauthTerm = new LocalizedTerm("UI/HUD/Deauthorize");
		_spawnTerm = new LocalizedTerm("UI/Set Spawn");
		_despawnTerm = new LocalizedTerm("UI/RemoveSpawn");

		_authButtonText = AuthButton.GetComponentInChildren<Text>();
		_spawnButtonText = SpawnButton.GetComponentInChildren<Text>();
		_territoryNameEditCanvasGroup = TerritoryNameEdit.GetComponent<CanvasGroup>();
	}

	void Update()
	{
		if (!IsOpen)
		{
			return;
		}

		// Terms that are not valid are recalculated each frame before their String is read below.
		if (!_authTerm.Valid)
		{
			_authTerm.Recalculate();
		}

		if (!_deauthTerm.Valid)
		{
			_deauthTerm.Recalculate();
		}

		if (!_spawnTerm.Valid)
		{
			_spawnTerm.Recalculate();
		}

		if (!_despawnTerm.Valid)
		{
			_despawnTerm.Recalculate();
		}

		if (_stake == null)
		{
			Close();
			return;
		}

		// Losing focus on the name input commits the edit, whether the player confirmed or clicked
		// away.
		if (_updatingName && EventSystem.current.currentSelectedGameObject != TerritoryNameEdit.gameObject)
		{
			ChangeTerritoryName();
		}
		if (_stake.TimeTilDeauth > 0)
		{
			DestroySlider.gameObject.SetActive(false);
			UIContainer.SetActive(true);

			// Fraction of one resource period still to wait; the fill colour blends from the bad
			// colour at 0 to the good one at 1.
			NextResourceSlider.value = _stake.TimeTilNextResource / OwnershipStakeClient.TimePerResource;
			NextResourceText.text = DateTimeX.ToApproximateString(TimeSpan.FromSeconds(Math.Max(_stake.TimeTilNextResource, 0)), true);
			NextResourceFill.color = Color.Lerp(BadTimeoutColor, GoodTimeoutColor, NextResourceSlider.value);

			// A full timeout bar equals five resource periods: with a 60 second period, 150
			// seconds left shows 0.5.
			TimeoutSlider.value = _stake.TimeTilDeauth/(OwnershipStakeClient.TimePerResource*5);
			TimeoutText.text = DateTimeX.ToApproximateString(TimeSpan.FromSeconds(Math.Max(_stake.TimeTilDeauth, 0)), true);
			TimeoutFill.color = Color.Lerp(BadTimeoutColor, GoodTimeoutColor, TimeoutSlider.value);

			_authButtonText.text = _stake.IsAuthorised ? _deauthTerm.String : _authTerm.String;
			_spawnButtonText.text = _stake.IsSpawn ? _despawnTerm.String : _spawnTerm.String;
		}
		else
		{
			DestroySlider.gameObject.SetActive(true);
			UIContainer.SetActive(false);
			// Past deauthorisation TimeTilDeauth is negative, so the remaining time is DestroyTime
			// plus it: with DestroyTime 100 and -25, the text shows 75 seconds and the bar 0.75.
			DestroyText.text = DateTimeX.ToApproximateString(TimeSpan.FromSeconds(OwnershipStakeClient.DestroyTime + _stake.TimeTilDeauth), true);
			DestroySlider.value = 1 - ((_stake.TimeTilDeauth*-1)/OwnershipStakeClient.DestroyTime);
		}
	}

	protected override void OnInteractionEnded()
	{
		if (_stake != null)
		{
			// Assigning null clears every handler on the stake's callback, not only this window's.
			_stake.Invalidated = null;
		}
		_stake = null;
	}

	public override void OnTargetSet(GameObject target)
	{
		var stake = target.GetComponent<OwnershipStakeClient>();
		// Subscribed here and released in OnInteractionEnded.
		stake.Invalidated += Invalidated;
		_stake = stake;

		AmberSlot.SetStorage(_stake.Storage);
		AmberSlot.Refresh();
		// The name input stays hidden until BeginTerritoryNameEdit.
		_territoryNameEditCanvasGroup.alpha = 0;
		_stake.UpdateTerritoryStatus();
		// Fills the name and authorised-player labels at once, without waiting for the stake to
		// report a change.
		Invalidated();

		_stake.Storage.Invalidate(false);
	}

	private void Invalidated()
	{
		// An empty name falls back to a translated placeholder.
		if (string.IsNullOrEmpty(_stake.TerritoryName))
		{
			TerritoryName.text = LocalizationUtilities.TryTranslation("UI/HUD/Unnamed Territory");
		}
		else
		{
			TerritoryName.text = _stake.TerritoryName;

		}

		AuthorizedPlayersLabel.text = _stake.AuthorizedPlayersClient;
		_stake.Storage.Invalidate(false);
	}

	public void ToggleAuthorize()
	{
		if (_stake.IsAuthorised)
		{
			_stake.DeauthorizeMe();
		}
		else
		{
			_stake.AuthorizeMe();
		}
		// Labels are refreshed straight after the request from the stake's current values.
		Invalidated();
	}

	public void ToggleSpawn()
	{
		if (_stake.IsSpawn)
		{
			_stake.RemoveSpawn();
		}
		else
		{
			_stake.SetSpawn();
		}
		Invalidated();
	}

	public void BeginTerritoryNameEdit()
	{
		_territoryNameEditCanvasGroup.alpha = 1;
		// Pre-filled with the current name; locking input stops other controls from reacting to
		// typing.
		TerritoryNameEdit.text = _stake.TerritoryName;
		UIFocusManager.Instance.LockInput(true);
		EventSystemManager.Instance.SetActive(true);
		EventSystem.current.SetSelectedGameObject(TerritoryNameEdit.gameObject);
		_updatingName = true;
	}

	public void ChangeTerritoryName()
	{
		_updatingName = false;
		var text = TerritoryNameEdit.text;
		// An empty entry cancels: the input is hidden and input unlocked without sending a name.
		if (string.IsNullOrEmpty(text))
		{
			_territoryNameEditCanvasGroup.alpha = 0;
			UIFocusManager.Instance.LockInput(false);
			return;
		}

		// A non-empty name is sent to the stake, then the field is cleared, hidden and input
		// unlocked.
		_stake.ChangeTerritoryName(text);
		TerritoryNameEdit.text = string.Empty;
		_territoryNameEditCanvasGroup.alpha = 0;
		UIFocusManager.Instance.LockInput(false);
	}
}
