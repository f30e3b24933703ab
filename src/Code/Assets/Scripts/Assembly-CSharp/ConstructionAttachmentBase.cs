/*
 * Base component for buildable attachments that exposes its settings through
 * IConstructionAttachment. InitInheritance runs from Awake and from Initialize, and
 * ConstructionAttachmentManager also calls it through the interface when registering. It copies
 * the settings chosen by the Inheritance flags from another attachment, then records the removal
 * point. The getters return the fields as they stand at that moment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class ConstructionAttachmentBase :

HurtMonoBehavior, IConstructionAttachment

{
    public ConstructionAttachmentInheritance Inheritance;

    public List<AttachmentPoint> LocalAttachmentPoints;

    public List<AttachmentPoint> AttachmentPoints;

    public BuildLimitCost BuildLimitCostConfiguration;


    public ConstructionAttachmentIdentifier Identifier = new ConstructionAttachmentIdentifier();

    public ConstructionAttachmentProperties ConstructionConfiguration = new ConstructionAttachmentProperties();

    public ConstructionValidationConfiguration ValidationConfiguration = new ConstructionValidationConfiguration();

    public SerializableDictionary<EStructureCostType, int> StructureCosts;

    public AttachmentPoint? RemovalPoint;

    public string LocalAttachmentPointTypeKey;

    protected ConstructionAttachmentBase()
    {
    }

    /// <summary>
    /// Stored as the string key LocalAttachmentPointTypeKey and converted through
    /// AttachmentPointTypeManager on every get and set.
    /// </summary>
    public ushort LocalAttachmentPointType
    {
        get
        {
            return AttachmentPointTypeManager.Get(LocalAttachmentPointTypeKey);
        }
        set
        {
            LocalAttachmentPointTypeKey = AttachmentPointTypeManager.Get(value);
        }
    }

    public virtual void Awake()
    {
        InitInheritance();
    }

    /// <summary>
    /// Inherited lists are assigned by reference, so an inheriting attachment shares the same list
    /// objects as its source. AttachmentPoints must be non-null by the time the loop runs, whether
    /// it was set directly or inherited.
    /// </summary>
    public void InitInheritance()
    {
        if (Inheritance.InheritedObject != null)
        {
            if (Inheritance.VolumeScale)
            {
                ConstructionConfiguration.PhysicalProperties.VolumeScale = Inheritance.InheritedObject.ConstructionConfiguration.PhysicalProperties.VolumeScale;
            }
            if (Inheritance.AttachmentPoints)
            {
                AttachmentPoints = Inheritance.InheritedObject.AttachmentPoints;
            }
            if (Inheritance.LocalPoints)
            {
                LocalAttachmentPoints = Inheritance.InheritedObject.LocalAttachmentPoints;
                LocalAttachmentPointType = Inheritance.InheritedObject.LocalAttachmentPointType;
            }
            if (Inheritance.Validation)
            {
                ValidationConfiguration = Inheritance.InheritedObject.ValidationConfiguration;
            }
        }
        // Walking backward and overwriting on each match leaves RemovalPoint at the first
        // "RemovalPoint" entry in list order. When the list has none, the field keeps its previous
        // value.
        for (int i = AttachmentPoints.Count - 1; i >= 0; i--)
        {
            AttachmentPoint item = AttachmentPoints[i];
            if (item.Type != AttachmentPointTypeManager.Get("RemovalPoint"))
            {
                continue;
            }
            RemovalPoint = new AttachmentPoint?(item);
        }
    }

    public AttachmentPoint? GetRemovalPoint()
    {
        return RemovalPoint;
    }

    public virtual void Initialize()
    {
        InitInheritance();
    }

    public List<AttachmentPoint> GetLocalAttachmentPoints()
    {
        return LocalAttachmentPoints;
    }

    public List<AttachmentPoint> GetAttachmentPoints()
    {
        return AttachmentPoints;
    }

    public ConstructionValidationConfiguration GetValidationConfiguration()
    {
        return ValidationConfiguration;
    }

    /// <summary>
    /// Returns null here; subclasses may override it.
    /// </summary>
    public virtual StructureProperties GetConstructionProperties()
    {
        return null;
    }

   
    public virtual ConstructionAttachmentProperties GetConstructionAttachmentProperties()
    {
        return ConstructionConfiguration;
    }

    public virtual uint GetBuildLimitCost()
    {
        return BuildLimitCostConfiguration.Cost;
    }

    public ConstructionAttachmentIdentifier GetIdentifier()
    {
        return Identifier;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public ushort GetLocalAttachmentType()
    {
        return LocalAttachmentPointType;
    }

    public BuildLimitCost GetBuildLimitConfig()
    {
        return BuildLimitCostConfiguration;
    }
}
