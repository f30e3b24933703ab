/*
 * Base for windows opened by interacting with a world object, and SetContext must be called before
 * opening. OnOpen resolves the usable component and storage from the context, tells the focused
 * player's HUD manager that a window opened, and passes the target to the subclass through
 * OnTargetSet. OnClose first runs the subclass's OnInteractionEnded, then notifies the HUD manager
 * and the usable object, and finally clears every reference so the next open starts fresh.
 */
using UnityEngine;

public abstract class InteractionWindowBase<T> : SimpleWindow<T>, IInteractionWindow where T : InteractionWindowBase<T>
{
    public IUsableClient UsableObject;
    protected PlayerHudManager FocusedPlayer;

    protected Assets.Scripts.Core.IStorable TargetStorage;
    protected GameObject Context;

    #region IWindow Abstract

    public void SetContext(GameObject context)
    {
        Context = context;
    }

    public virtual bool RequiresInventory()
    {
        return true;
    }

    public bool GetIsOpen()
    {
        return IsOpen;
    }

    protected override void OnOpen()
    {
        // Without a context nothing is resolved, so OnClose will later log both missing
        // references.
        if (Context == null)
        {
            Debug.LogError("Context was null!", this);
            return;
        }

        UsableObject = Context.GetComponent<IUsableClient>();
        TargetStorage = Context.GetComponentByInterface<Assets.Scripts.Core.IStorable>();

        FocusedPlayer = GameManager.Instance.FocusedPlayer.GetComponent<PlayerHudManager>();
        FocusedPlayer.InteractionWindowOpened(this, TargetStorage);

        OnTargetSet(Context);
    }

    protected override void OnClose()
    {
        OnInteractionEnded();

        if (FocusedPlayer != null)
        {
            FocusedPlayer.InteractionWindowClosed(this);    
        }
        else
        {
            Debug.LogError("FocusedPlayer was null!", this);
        }

        if (UsableObject != null)
        {
            UsableObject.ClientCloseInteraction();    
        }
        else
        {
            Debug.LogError("UsableObject was null!", this);
        }

        TargetStorage = null;
        UsableObject = null;
        FocusedPlayer = null;
        Context = null;
    }

    protected abstract void OnInteractionEnded();
    public abstract void OnTargetSet(GameObject target);

    #endregion
    
}
