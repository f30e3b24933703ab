/*
 * Throwable item that also reports damage and range to tooltips. Both values are set through
 * chained setters and stay zero until set, and the constructor adds a range tooltip panel.
 */
using Assets.Scripts.Core;

public class ExplosiveItem : ThrowableItem, ITooltipDamageProvider, ITooltipRangeProvider {
    private float _damage;
    private float _range;

    public ExplosiveItem(int itemId, string name, string iconName)
        : base(itemId, name, iconName) {
        AddTooltipPanel(EToolTipPanel.Range);
    }

    public ExplosiveItem SetDamage(float damage) {
        _damage = damage;
        return this;
    }

    public ExplosiveItem SetRange(float range) {
        _range = range;
        return this;
    }

    public float GetDamage() {
        return _damage;
    }

    public float GetRange() {
        return _range;
    }
}
