/*
 * Client-side registry of a vehicle's attachment meshes and paintable materials. Child
 * RegisterVehicleMesh components register once, filling a map from attachment type to slot number
 * to transforms plus a list of default items. Visibility is toggled by parking or releasing those
 * transforms in the shared DisabledTransformStore. Paintable materials are cloned once per source,
 * and each color or mask change is written to all clones. It also maps slots to wheel indices and
 * suspension groups for the attachment items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SuspensionGroupMapping
{
    public int SlotNumber;
    public int[] WheelIndexList;
}

public class VehicleAttachmentManager : MonoBehaviour, IPaintableMeshManager
{
    /// <summary>
    /// Attachment type to slot number to registered transforms. Slot -1 entries are toggled along
    /// with any specific slot of that type.
    /// </summary>
    private readonly Dictionary<EVehicleAttachment, Dictionary<int, List<UnityEngine.Transform>>> _meshAttachments =
        new Dictionary<EVehicleAttachment, Dictionary<int, List<Transform>>>();

    private readonly List<UnityEngine.Transform> _defaultItems = new List<Transform>();

    /// <summary>
    /// Maps each source material to its per-vehicle clone; only the clones are painted.
    /// </summary>
    private readonly Dictionary<Material, Material> _materialCloneMap = new Dictionary<Material, Material>();

    private bool _hasInitialised;


    public PaintChannelSetting[] PaintChannelSettings;


    public string DefaultMask;

    /// <summary>
    /// The position in this array is the wheel index, and each value is the slot that feeds that
    /// wheel.
    /// </summary>
    public int[] WheelSlotMappings;
    public SuspensionGroupMapping[] SuspensionGroupMappings;

    public void Awake()
    {
        InitializeMeshes();
    }

    public void InitializeMeshes()
    {
        // The server never registers meshes, so the maps stay empty there.
        if (uLink.Network.isServer)
        {
            return;
        }

        if (!_hasInitialised)
        {
            _hasInitialised = true;
            // Includes inactive children so hidden attachments still register. The flag makes the
            // repeated calls from SetAttachmentVisible return at once.
            RegisterVehicleMesh[] registers = gameObject.GetComponentsInChildren<RegisterVehicleMesh>(true);
            for (int i = 0; i < registers.Length; i++)
            {
                registers[i].Register(this);
            }
        }
    }

    public void OnNetInstantiate()
    {
        HideEverything();

        if (!uLink.Network.isServer)
        {
            for (int i = 0; i < PaintChannelSettings.Length; i++)
            {
                SetPaintColor(PaintChannelSettings[i].DefaultColor, i);
            }
            SetDefaultMask();
        }
    }


    public void RegisterMeshAttachment(RegisterVehicleMesh registerCharacterMesh,
        EVehicleAttachment attachmentCode, int slotMapping, bool isDefault)
    {
        Dictionary<int, List<UnityEngine.Transform>> slotMap;
        if (!_meshAttachments.TryGetValue(attachmentCode, out slotMap))
        {
            slotMap = new Dictionary<int, List<UnityEngine.Transform>>();
            _meshAttachments[attachmentCode] = slotMap;
        }

        List<Transform> transformsList;
        if (!slotMap.TryGetValue(slotMapping, out transformsList))
        {
            transformsList = new List<UnityEngine.Transform>();
            slotMap[slotMapping] = transformsList;
        }

        // Default items are also listed under their type and slot, so they are hidden with the
        // rest and then shown again by HideEverything.
        if (isDefault)
        {
            _defaultItems.Add(registerCharacterMesh.transform);
        }
        transformsList.Add(registerCharacterMesh.transform);
    }

    public Material RegisterPaintableMaterial(Material material)
    {
        // A material lacking any of the three color properties is returned as is and not
        // registered, so later paint calls never reach it.
        if (!material.HasProperty("_Color1") ||
            !material.HasProperty("_Color2") ||
            !material.HasProperty("_Color3"))
        {
            Debug.LogError("Painted materials must have 3 shader properties _Color1, _Color2, and _Color3");
            return material;
        }

        Material instance;
        // One clone per source material: all renderers sharing a source get the same clone, and
        // the source asset is left unchanged.
        if (!_materialCloneMap.TryGetValue(material, out instance))
        {
            instance = Instantiate(material);
            _materialCloneMap[material] = instance;
        }
        return instance;
    }

    public void SetAttachmentVisible(EVehicleAttachment attachmentCode, bool isVisible, int slotMapping = -1)
    {
        InitializeMeshes();
        Dictionary<int, List<UnityEngine.Transform>> slotMap;
        if (_meshAttachments.TryGetValue(attachmentCode, out slotMap))
        {
            // -1 toggles every slot of the type. A specific slot toggles its own list and also the
            // slot -1 list. SetStored receives the inverse of isVisible, so false means shown.
            if (slotMapping == -1)
            // show or hide everything
            {
                foreach (var listSet in slotMap)
                {
                    var list = listSet.Value;
                    for (int i = 0; i < list.Count; i++)
                    {
                        Transform t = list[i];
                        Singleton<DisabledTransformStore>.Instance.SetStored(t, !isVisible);
                    }
                }
            }
            else
            {
                List<UnityEngine.Transform> transformList;
                if (slotMap.TryGetValue(slotMapping, out transformList))
                {
                    for (int i = 0; i < transformList.Count; i++)
                    {
                        Transform t = transformList[i];
                        Singleton<DisabledTransformStore>.Instance.SetStored(t, !isVisible);
                    }
                }

                if (slotMap.TryGetValue(-1, out transformList))
                {
                    for (int i = 0; i < transformList.Count; i++)
                    {
                        Transform t = transformList[i];
                        Singleton<DisabledTransformStore>.Instance.SetStored(t, !isVisible);
                    }
                }
            }
        }
    }

    public void SetPaintColorSlot(Color color, int slot)
    {
        // Every channel mapped to the slot is painted, so several channels may share one slot.
        for (int i = 0; i < PaintChannelSettings.Length; i++)
        {
            if (PaintChannelSettings[i].SlotMapping == slot)
            {
                SetPaintColor(color, i);
            }            
        }
    }

    public void SetPaintColorSlotDefault(int slot)
    {
        for (int i = 0; i < PaintChannelSettings.Length;i++ )
        {
            if (PaintChannelSettings[i].SlotMapping == slot)
            {
                SetPaintColor(PaintChannelSettings[i].DefaultColor, i);
            }
        }
    }

    public void SetMask(string maskName)
    {
        Texture maskTexture = SpriteResourceLoader.GetTexture(maskName);
                
        // A missing mask is only logged; the null texture is still assigned to every clone.
        if (maskTexture == null)
        {
            Debug.Log("Couldn't find mask " + maskName);
        }

        foreach (var materialPair in _materialCloneMap)
        {
            Material material = materialPair.Value;
            material.SetTexture("_HSBMask", maskTexture);
        }
    }

    public void SetDefaultMask()
    {
        SetMask(DefaultMask);
    }

    public void SetPaintColor(Color color, int channel)
    {        
        // Channels are zero-based but shader properties start at 1, so channel 0 writes _Color1.
        channel++;
        foreach (var materialPair in _materialCloneMap)
        {
            Material material = materialPair.Value;
            material.SetColor("_Color" + channel, color);
        }
    }

    public void HideEverything()
    {
        foreach (var kvp in _meshAttachments)
        {
           SetAttachmentVisible(kvp.Key, false);
        }

        // Default items get SetStored false, the same call that shows a transform, so they end up
        // visible after everything else is hidden.
        for (int i = 0; i < _defaultItems.Count; i++)
        {
            Singleton<DisabledTransformStore>.Instance.SetStored(_defaultItems[i], false);
        }
    }

    public void OnDestroy()
    {
        // Skipped when the store no longer exists; otherwise every registered transform is passed
        // to DestroyIfStored.
        if (!Singleton<DisabledTransformStore>.HasInstance()) return;
        foreach (var kvp in _meshAttachments)
        {
            foreach (var slotPair in kvp.Value)
            {
                foreach (var transformItem in slotPair.Value)
                {
                   Singleton<DisabledTransformStore>.Instance.DestroyIfStored(transformItem);
                }
            }
        }
    }


	public int GetWheelIndexMap(int slot)
	{
		// Returns the first position holding the slot: with {4, 5, 6, 7}, slot 6 gives 2. An
		// unknown slot logs an error and falls back to wheel 0.
		for (int i = 0; i < WheelSlotMappings.Length; i++)
		{
			if (slot == WheelSlotMappings[i])
			{
				return i;
			}
		}
		Debug.LogError("No wheel index found for slot " + slot, this);
		return 0;
	}

	public SuspensionGroupMapping GetSuspensionGroupMapping(int slot)
	{
		// Returns the first mapping with a matching SlotNumber, or null after logging an error.
		for (int i = 0; i < SuspensionGroupMappings.Length; i++)
		{
			if (slot == SuspensionGroupMappings[i].SlotNumber)
			{
				return SuspensionGroupMappings[i];
			}
		}

		Debug.LogError("No wheel index found for slot");
		return null;
	}
	

}
