/*
 * Character sub-window listing the focused player's fluid effects. On open it reads EntityStats,
 * and Rebuild walks GetFluidEffects, keeping only StandardEntityFluidEffect entries flagged for
 * the character window. Each kept effect is assigned to a pooled CharacterStatReadout, and a new
 * readout is created from StatReadoutTemplate when the pool runs short. Readouts beyond the number
 * shown are deactivated. Each readout then draws its own effect in its Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterStatsWindow : CharacterSubWindow<CharacterStatsWindow>
{
    public override string WindowName
    {
        get
        {
            return "CharacterStatsWindow";
        }
    }

    private EntityStats _focusedEntityStats;
    public GameObject StatReadoutTemplate;
    /// <summary>
    /// Created lazily in Rebuild, and it grows but never shrinks.
    /// </summary>
    private List<CharacterStatReadout> _readouts;

    protected override void OnOpen()
    {
        base.OnOpen();

        var player = Singleton<GameManager>.Instance.FocusedPlayer;

        if (player == null)
        {
            Debug.LogError("Attempted to open CharacterSlotsWindow but player was null!");
            return;
        }

        this._focusedEntityStats = player.GetComponent<EntityStats>();

        this.Rebuild();
    }

    private void Rebuild()
    {
        if (this._readouts == null)
        {
            this._readouts = new List<CharacterStatReadout>();
        }

        var entityEffects = this._focusedEntityStats.GetFluidEffects();

        // i counts only the effects that are shown, so skipped effects leave no gaps in the
        // readouts.
        var i = 0;
        foreach (KeyValuePair<EEntityFluidEffectType, IEntityFluidEffect> effectPair in entityEffects)
        {
            var effect = effectPair.Value;

            if (!(effect is StandardEntityFluidEffect))
                continue;

            var standardEffect = (StandardEntityFluidEffect)effectPair.Value;

            if (!standardEffect.GetDisplayInCharacterWindow())
                continue;

            CharacterStatReadout item;

            if (i >= this._readouts.Count)
            {
                var itemGO = Instantiate(this.StatReadoutTemplate);
                itemGO.transform.SetParent(this.transform);
                this._readouts.Add(itemGO.GetComponent<CharacterStatReadout>());
            }
            item = this._readouts[i];

            item.gameObject.SetActive(true);
            item.FluidEffect = standardEffect;
            i++;
        }

        // Example: with 6 pooled readouts and 4 effects shown, readouts 4 and 5 are hidden.
        for (int i2 = i; i2 < this._readouts.Count; i2++)
        {
            this._readouts[i2].gameObject.SetActive(false);
        }
    }
}
