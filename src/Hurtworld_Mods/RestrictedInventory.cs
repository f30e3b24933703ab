/*
 * Copies the inspector arrays into the base inventory's per-slot type and stack-size lookups
 * before base setup.
 */
using System.Linq;

public class RestrictedInventory : Inventory
{
    public SlotRestriction[] Restrictions;
    public StackRestriction[] StackRestrictedSlots;

    public override void Awake()
    {
        // ToDictionary throws if two entries share a slot number.
        SlotRestrictions = Restrictions.ToDictionary(x => x.SlotNumber, x => x.SlotType);
        StackRestrictions = StackRestrictedSlots.ToDictionary(x => x.SlotNumber, x => x.StackSize);
        base.Awake();
    }
}
