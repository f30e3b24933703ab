/*
 * Keeps the registry of construction attachment prefabs. Initialize first adds the special removal
 * item, then collects every network prefab carrying an IConstructionAttachment and registers it.
 * Each one is appended to ConstructionAttachments, given a ushort index, filed by identifier and
 * local attachment type, mapped to its prefab name and, if flagged, listed for the browser; both
 * lists are then sorted. Working instances are hidden clones made on demand, one per prefab,
 * parented under the manager. ClearData destroys them and empties every map, so Initialize must
 * run again before any lookup.
 */
using Assets.Scripts.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class ConstructionAttachmentManager : Singleton<ConstructionAttachmentManager>
{
    public List<IConstructionAttachment> ConstructionAttachments;

    /// <summary>
    /// Hidden clones keyed by the prefab they were made from.
    /// </summary>
    private Dictionary<GameObject, IConstructionAttachment> _attachmentWorkingInstances;

    private Dictionary<ConstructionAttachmentIdentifier, string> _attachmentPrefabNameMapping;

    /// <summary>
    /// Maps an identifier, then a local attachment type, to a prefab; several prefabs may share an
    /// identifier if their local types differ.
    /// </summary>
    private Dictionary<ConstructionAttachmentIdentifier, Dictionary<ushort, IConstructionAttachment>> _constructionAttachmentMapping;

    /// <summary>
    /// Two-way map between a ushort index and an identifier.
    /// </summary>
    private SymmetricDictionary<ushort, ConstructionAttachmentIdentifier> _identifierIndexMapping;

    [NonSerialized]
    public List<ConstructionAttachmentIdentifier> BrowserAttachmentIdentifiers;

    private ConstructionAttachmentManager()
    {
        BrowserAttachmentIdentifiers = new List<ConstructionAttachmentIdentifier>();
        _attachmentPrefabNameMapping = new Dictionary<ConstructionAttachmentIdentifier, string>();
        _attachmentWorkingInstances = new Dictionary<GameObject, IConstructionAttachment>();
        _identifierIndexMapping = new SymmetricDictionary<ushort, ConstructionAttachmentIdentifier>();
        ConstructionAttachments = new List<IConstructionAttachment>();
        _constructionAttachmentMapping = new Dictionary<ConstructionAttachmentIdentifier, Dictionary<ushort, IConstructionAttachment>>();

    }

    public void Initialize()
    {
        SetupSpecialConstructionItems();
        LoadDynamicConstructionAttachments();
    }

    private void LoadDynamicConstructionAttachments()
    {
        var list = new List<IConstructionAttachment>();

        NetworkObjectPool networkObjectPool = Singleton<NetworkObjectPool>.Instance;
        for (var i = 0; i < networkObjectPool.NetworkPrefabObjects.Count; i++)
        {
            uLink.NetworkView networkView = networkObjectPool.NetworkPrefabObjects[i];
            IConstructionAttachment constructionAttachment = networkView.GetComponentByInterface<IConstructionAttachment>();
            // For Unity objects, the Equals(null) check also catches components that have been
            // destroyed while the reference is still set.
            if (constructionAttachment == null || constructionAttachment.Equals(null))
            {
                continue;
            }
            list.Add(constructionAttachment);
        }
        AddConstructionAttachments(list);
    }

    public void ResortConstructionAttachments()
    {
        ConstructionAttachments.Sort(new ConstructionAttachmentSorter());
        // OrderBy builds a new list, so code holding the old BrowserAttachmentIdentifiers
        // reference keeps the old order.
        BrowserAttachmentIdentifiers = BrowserAttachmentIdentifiers.OrderBy(identifier => identifier.Priority).ThenBy(identifier => identifier.PrefabKey).ThenBy(identifier => identifier.PlacementMode).ThenBy(identifier => identifier.SizeKey).ThenBy(identifier => identifier.MaterialKey).ToList();
    }

    /// <summary>
    /// A failure on one attachment is logged and the rest are still added; the lists are sorted
    /// once at the end.
    /// </summary>
    public void AddConstructionAttachments(IEnumerable<IConstructionAttachment> attachments)
    {
        var constructionAttachments = attachments.GetEnumerator();
        while (constructionAttachments.MoveNext())
        {
            try
            {
                AddConstructionAttachment(constructionAttachments.Current);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }
        ResortConstructionAttachments();
    }

    /// <summary>
    /// The index is the attachment's position in ConstructionAttachments when it is added. Later
    /// sorting reorders the list but not this mapping, so afterwards the index is no longer a list
    /// position. The attachment stays in the list and gets an index even when registration logs it
    /// as a duplicate and returns early.
    /// </summary>
    public void AddConstructionAttachment(IConstructionAttachment attachment)
    {
        ConstructionAttachments.Add(attachment);
        RegisterConstructionAttachment(attachment);
        _identifierIndexMapping[(ushort)(ConstructionAttachments.Count - 1)] = attachment.GetIdentifier();
    }

    /// <summary>
    /// Runs InitInheritance before reading the local attachment type, so inherited local points and
    /// type are already in place. A missing PrefabKey is only logged. A second attachment with the
    /// same identifier and local type is logged and skipped before its prefab name and browser
    /// entry are recorded.
    /// </summary>
    private void RegisterConstructionAttachment(IConstructionAttachment constructionAttachment)
    {
        ConstructionAttachmentIdentifier identifier = constructionAttachment.GetIdentifier();
        constructionAttachment.InitInheritance();
        if (string.IsNullOrEmpty(identifier.PrefabKey))
        {
            Debug.LogError(string.Concat("PrefabKey was null or empty for constructionAttachment ", constructionAttachment.GetGameObject()), constructionAttachment.GetGameObject());
        }
        Dictionary<ushort, IConstructionAttachment> dictionary;
        if (!_constructionAttachmentMapping.TryGetValue(identifier, out dictionary))
        {
            dictionary = new Dictionary<ushort, IConstructionAttachment>();
            _constructionAttachmentMapping[identifier] = dictionary;
        }
        ushort localAttachmentType = constructionAttachment.GetLocalAttachmentType();
        if (dictionary.ContainsKey(localAttachmentType))
        {
            Debug.LogError(string.Format("Conflicting identifier ({0}) on attachment {1}", identifier, constructionAttachment.GetGameObject().name), constructionAttachment.GetGameObject());
            return;
        }
        dictionary.Add(localAttachmentType, constructionAttachment);
        string prefabName = constructionAttachment.GetConstructionAttachmentProperties().PrefabName;
        if (string.IsNullOrEmpty(prefabName))
        {
            Debug.LogError("PrefabName was null or empty for " + constructionAttachment.GetGameObject().name, constructionAttachment.GetGameObject());
        }
        else
        {
            _attachmentPrefabNameMapping[identifier] = prefabName;
        }
        if (constructionAttachment.GetConstructionAttachmentProperties().ShowInBrowser)
        {
            // Added once per registered attachment, so an identifier with several local types can
            // appear more than once.
            BrowserAttachmentIdentifiers.Add(identifier);
        }
    }

    /// <summary>
    /// The removal item gets a prefab name, an empty type map and a browser entry, but no index, so
    /// GetIndexFromIdentifier does not find it.
    /// </summary>
    private void SetupSpecialConstructionItems()
    {
        var constructionAttachmentIdentifier = new ConstructionAttachmentIdentifier("RemovalItem", string.Empty, string.Empty, string.Empty, 65535);
        _attachmentPrefabNameMapping[constructionAttachmentIdentifier] = "RemovalConstructionItem";
        _constructionAttachmentMapping[constructionAttachmentIdentifier] = new Dictionary<ushort, IConstructionAttachment>();
        BrowserAttachmentIdentifiers.Add(constructionAttachmentIdentifier);
    }

    /// <summary>
    /// Logs and returns null for an unregistered identifier.
    /// </summary>
    public Dictionary<ushort, IConstructionAttachment> GetAttachmentPrefabsFromIdentifier(ConstructionAttachmentIdentifier identifier)
    {
        Dictionary<ushort, IConstructionAttachment> dictionary;
        if (!_constructionAttachmentMapping.TryGetValue(identifier, out dictionary))
        {
            Debug.LogError("Failed to find ConstructionAttachments with identifier " + identifier);
        }
        return dictionary;
    }

    /// <summary>
    /// Returns the cached clone for the prefab, or makes a new one when none is cached or the
    /// cached one has been destroyed. A new clone is placed at the origin, kept across scene loads,
    /// deactivated, parented under the manager and has Initialize called on it.
    /// </summary>
    public IConstructionAttachment GetConstructionAttachmentWorkingInstance(GameObject prefab)
    {
        IConstructionAttachment constructionAttachment;
        _attachmentWorkingInstances.TryGetValue(prefab, out constructionAttachment);
        if (constructionAttachment == null || constructionAttachment.Equals(null))
        {
            GameObject gameObject = (GameObject)Instantiate(prefab.gameObject, Vector3.zero, Quaternion.identity);
            DontDestroyOnLoad(gameObject);
            gameObject.SetActive(false);
            gameObject.transform.SetParent(transform);
            constructionAttachment = gameObject.GetComponentByInterface<IConstructionAttachment>();
            constructionAttachment.Initialize();
            _attachmentWorkingInstances[prefab] = constructionAttachment;
        }
        return constructionAttachment;
    }

    /// <summary>
    /// Picks the prefab registered for the identifier and local type, then returns its working
    /// instance. A type not present for the identifier is logged and yields null.
    /// </summary>
    public IConstructionAttachment GetConstructionAttachmentWorkingInstance(ConstructionAttachmentIdentifier identifier, ushort focusedType)
    {
        Dictionary<ushort, IConstructionAttachment> attachmentPrefabsFromIdentifier = GetAttachmentPrefabsFromIdentifier(identifier);
        if (!attachmentPrefabsFromIdentifier.ContainsKey(focusedType))
        {
            Debug.LogError(string.Format("ConstructionAttachment prefab {0} didn't seem to contain local attachment type {1}", identifier, AttachmentPointTypeManager.Get(focusedType)));
            return null;
        }
        IConstructionAttachment item = attachmentPrefabsFromIdentifier[focusedType];
        IConstructionAttachment constructionAttachmentWorkingInstance = GetConstructionAttachmentWorkingInstance(item.GetGameObject());
        if (constructionAttachmentWorkingInstance == null)
        {
            Debug.Log("Unknown Attachment Prefab");
            return null;
        }
        return constructionAttachmentWorkingInstance;
    }

    public string GetAttachmentPrefabName(ConstructionAttachmentIdentifier prefabIdentifier)
    {
        string str;
        if (!_attachmentPrefabNameMapping.TryGetValue(prefabIdentifier, out str))
        {
            Debug.LogError(string.Format("Failed to find Attachment Prefab name for identifier {0}", prefabIdentifier));
            return null;
        }
        return _attachmentPrefabNameMapping[prefabIdentifier];
    }

    public ConstructionAttachmentIdentifier GetIdentifierFromIndex(ushort index)
    {
        ConstructionAttachmentIdentifier item;
        if (!_identifierIndexMapping.TryGetValue(index, out item))
        {
            Debug.LogError("Failed to find ConstructionAttachmentIdentifier mapped to index " + index);
            return null;
        }
        return item;
    }

    public ushort GetIndexFromIdentifier(ConstructionAttachmentIdentifier id)
    {
        ushort num;
        if (!_identifierIndexMapping.TryGetValue(id, out num))
        {
            Debug.LogError("Failed to find index mapped to identifier " + id);
            // 65535, the largest ushort value, marks an identifier with no index.
            return 65535;
        }
        return num;
    }

    /// <summary>
    /// Working-instance objects are destroyed while the cache still holds them, before the maps are
    /// emptied; the special removal item is cleared too.
    /// </summary>
    public void ClearData()
    {
        Dictionary<GameObject, IConstructionAttachment>.Enumerator workingInstanceEnumerator = _attachmentWorkingInstances.GetEnumerator();
        while (workingInstanceEnumerator.MoveNext())
        {
            Destroy(workingInstanceEnumerator.Current.Value.GetGameObject());
        }
        BrowserAttachmentIdentifiers.Clear();
        _attachmentPrefabNameMapping.Clear();
        _attachmentWorkingInstances.Clear();
        _identifierIndexMapping.Clear();
        ConstructionAttachments.Clear();
        _constructionAttachmentMapping.Clear();
    }

    /// <summary>
    /// Only hides the clones; the cache keeps them for reuse.
    /// </summary>
    public void DisableAllWorkingInstances()
    {
        Dictionary<GameObject, IConstructionAttachment>.Enumerator workingInstanceEnumerator = _attachmentWorkingInstances.GetEnumerator();
        while (workingInstanceEnumerator.MoveNext())
        {
            workingInstanceEnumerator.Current.Value.GetGameObject().SetActive(false);
        }
    }

    /// <summary>
    /// Writes one "index : identifier" line for each entry in the index map.
    /// </summary>
    public string DumpIds()
    {
        var debug = new StringBuilder("Construction Attachment Ids:\n");
        Dictionary<ushort, ConstructionAttachmentIdentifier>.Enumerator idEnumerator = _identifierIndexMapping.GetFirstEnumerator();
        while (idEnumerator.MoveNext())
        {
            debug.AppendLine($"{idEnumerator.Current.Key} : {idEnumerator.Current.Value}");
        }
        return debug.ToString();
    }
}
