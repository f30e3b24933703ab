/*
 * Edits the label of a sign. OnTargetSet binds the target's SignProxy and copies its label into
 * the input field. OnOpen locks other input and focuses that field. When the interaction ends,
 * EditLabel cleans the typed text and sends it back to the sign.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SignWindow : InteractionWindowBase<SignWindow>
{
	public override string WindowName
	{
		get
		{
			return "SignWindow";
		}
	}

	protected override void OnOpen()
	{
		base.OnOpen();
		Singleton<UIFocusManager>.Instance.LockInput(true);
		Singleton<EventSystemManager>.Instance.SetActive(true);
		EventSystem.current.SetSelectedGameObject(this.LabelEdit.gameObject);
	}

	protected override void OnClose()
	{
		base.OnClose();
		Singleton<UIFocusManager>.Instance.LockInput(false);
	}

	private void Update()
	{
		if (this._isEditing && EventSystem.current.currentSelectedGameObject != this.LabelEdit.gameObject)
		{
			this.EditLabel();
		}
	}

	public void EditLabel()
	{
		// Returns early when no sign is bound or the text still matches the sign's label, so
		// closing without an edit sends no update.
		if (this._sign == null || this.LabelEdit.text == this._sign.Label)
		{
			return;
		}
		this._isEditing = false;
		// The cleaned text is written back into the field before it is sent, so the field shows
		// exactly what the sign receives.
		this.LabelEdit.text = ChatManagerServer.CleanupGeneral(this.LabelEdit.text);
		this._sign.UpdateSign(this.LabelEdit.text);
	}

	protected override void OnInteractionEnded()
	{
		this.EditLabel();
	}

	public override void OnTargetSet(GameObject target)
	{
		this._sign = target.GetComponent<SignProxy>();
		// If the target has no SignProxy, _sign stays unset and EditLabel later returns at its
		// guard.
		if (!this._sign)
		{
			Debug.LogError("Failed to get sign!");
			return;
		}
		this.LabelEdit.text = this._sign.Label;
	}

	public override bool RequiresInventory()
	{
		return false;
	}

	public InputField LabelEdit;

	private SignProxy _sign;

	private bool _isEditing;
}
