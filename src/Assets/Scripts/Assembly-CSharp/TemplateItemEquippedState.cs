/*
 * Per-equip state: storage, construction ghost, stats, construction item name, owner identity.
 */
using Assets.Scripts.Core;

public class TemplateItemEquippedState : ItemBaseEquippedState
{
    public IStorable Storage;

    public ConstructionPrefabServer GhostObject;

    public EntityStats Stats;

    public string CurrentConstructionItem;

    public PlayerIdentity OwnerIdentity;
}
