/*
 * Character sub-window that, on open, binds every ItemSlot in Slots to the focused player's
 * IStorable and then invalidates that storage once.
 */
using Assets.Scripts.Core;
using UnityEngine;

public class CharacterSlotsWindow : CharacterSubWindow<CharacterSlotsWindow>
{
    public ItemSlot[] Slots;

    private IStorable _storage;

    public override string WindowName
    {
        get
        {
            return "CharacterSlotsWindow";
        }
    }

    protected override void OnOpen()
    {
        base.OnOpen();

        var player = Singleton<GameManager>.Instance.FocusedPlayer;

        if (player == null)
        {
            Debug.LogError("Attempted to open CharacterSlotsWindow but player was null!");
            return;
        }

        // The storage component is looked up by interface rather than by concrete type.
        this._storage = player.GetComponentByInterface<IStorable>();

        for (int i = 0; i < this.Slots.Length; i++)
        {
            this.Slots[i].SetStorage(this._storage);
        }

        this._storage.Invalidate(false);
    }
}
