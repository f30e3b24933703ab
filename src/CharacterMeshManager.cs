/*
 * Tracks, for one character rig, which item mesh each body part shows and which attachment
 * transforms are visible. On first use outside the server, it finds RegisterCharacterMesh and
 * RegisterBodyPartMesh children, which register back through RegisterMeshAttachment and
 * RegisterBodyPartConfig. Each body part keeps one active item and falls back to a default item.
 * Attachments are shown or hidden by storing them in DisabledTransformStore. CopyToRagdoll mirrors
 * the current state onto another manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using UnityEngine;
public class CharacterMeshManager : MonoBehaviour
{
	/// <summary>
	/// Per body part, CurrentlyActive and CurrentMaterialVariant record what is shown, and
	/// DefaultItem is the fallback used when a part is hidden.
	/// </summary>
	private class BodyPartMeshData
	{
		public readonly Dictionary<ECharacterMeshBodyPartItem, List<RegisterBodyPartMesh>> Meshes;
		
		public ECharacterMeshBodyPartItem CurrentlyActive;
		public ECharacterMeshBodyPartItem DefaultItem;
		public int CurrentMaterialVariant;

		public BodyPartMeshData()
		{
			Meshes = new Dictionary<ECharacterMeshBodyPartItem, List<RegisterBodyPartMesh>>(new ECharacterMeshBodyPartItemComparer());
		}
	}

	private readonly Dictionary<ECharacterMeshBodyPart, BodyPartMeshData> _bodyPartMeshConfig;
	private readonly Dictionary<ECharacterMeshAttachment, List<Transform>> _meshAttachments;
	public  Transform       BakeTransform;
	private bool            _hasInitialised;
	private SkinChanger     _skinManaager;

 
	public CharacterMeshManager()
	{
		_meshAttachments    = new Dictionary<ECharacterMeshAttachment, List<Transform>>(new EECharacterMeshAttachmentComparer());
		_bodyPartMeshConfig = new Dictionary<ECharacterMeshBodyPart, BodyPartMeshData>(new ECharacterMeshBodyPartComparer());
		// Every defined body part gets an entry up front, so the indexer lookups in the setters
		// find any enum value.
		foreach (var item in Enum.GetValues(typeof(ECharacterMeshBodyPart))) {
			_bodyPartMeshConfig.Add((ECharacterMeshBodyPart) item, new BodyPartMeshData());
		}
	}

	public void Awake () {
	    _skinManaager = GetComponent<SkinChanger>();
		InitializeMeshes();
	}

	/// <summary>
	/// Runs once and never on the server; every setter calls it first, so calls made before Awake
	/// still find registered meshes.
	/// </summary>
	public void InitializeMeshes()
	{
		if (uLink.Network.isServer) {
			return;
		}
		if (!_hasInitialised) {
			_hasInitialised = true;
			var meshes = GetComponentsInChildren<RegisterCharacterMesh>(true);
			for (var index = 0; index < meshes.Length; index++) {
				var mesh = meshes[index];
				mesh.Register(this);
			}
			var textures = GetComponentsInChildren<RegisterBodyPartMesh>(true);
			for (var index = 0; index < textures.Length; index++) {
				var texture = textures[index];
				texture.Register(this);
			}
		}
	}

	public void OnNetInstantiate()
	{
		HideEverything();
		foreach (var item in _bodyPartMeshConfig) {
			var part = item.Value;
			List<RegisterBodyPartMesh> defaultMeshes;
			// Each part shows its default item at material variant 0 and marks it active; parts
			// with no meshes for the default keep just the marker.
			if (part.Meshes.TryGetValue(part.DefaultItem, out defaultMeshes)) {
				foreach (var mesh in part.Meshes[part.DefaultItem]) {
					mesh.Enable(0);
				}
			}
			part.CurrentlyActive = part.DefaultItem;
		}
		if (_skinManaager) {
		    _skinManaager.Reapply();
		}
	}

	public void CopyToRagdoll(CharacterMeshManager ragdollManager)
	{
		ragdollManager.HideEverything();
		foreach (var item in _bodyPartMeshConfig) {
			foreach (var kv in item.Value.Meshes) {
				// Only the active item of each part is shown on the ragdoll, with the same
				// material variant.
				if (item.Value.CurrentlyActive == kv.Key) {
					ragdollManager.SetBodyPartVisibleRaw(item.Key, kv.Key, true, item.Value.CurrentMaterialVariant);
				}
			}
		}
		foreach (var meshAttachment in _meshAttachments) {
			// An attachment counts as visible when its first transform is active; lists are
			// created on first Add, so they are never empty.
			if (meshAttachment.Value.First().gameObject.activeSelf) {
				ragdollManager.SetAttachmentVisible(meshAttachment.Key, true);
			}
		}
	}

	public void RegisterMeshAttachment(RegisterCharacterMesh registerCharacterMesh, ECharacterMeshAttachment attachmentCode)
	{
		List<Transform> value;
		if (!_meshAttachments.TryGetValue(attachmentCode, out value)) {
			value                        = new List<Transform>();
			_meshAttachments[attachmentCode] = value;
		}
		value.Add(registerCharacterMesh.transform);
	}

	public void SetAttachmentVisible(ECharacterMeshAttachment attachmentCode, bool isVisible)
	{
		InitializeMeshes();
		List<Transform> value;
		if (_meshAttachments.TryGetValue(attachmentCode, out value)) {
			foreach (var item in value) {
				Singleton<DisabledTransformStore>.Instance.SetStored(item, !isVisible);
			}
		}
	}

	public void RegisterBodyPartConfig(RegisterBodyPartMesh item, bool isDefaultItem)
	{
		var entry = _bodyPartMeshConfig[item.BodyPart];
		if (isDefaultItem) {
			// If several meshes claim to be the default, the last one registered wins.
			entry.DefaultItem = item.ItemCode;
		}
		// Every registered mesh starts disabled until a setter enables it.
		item.Disable();
		List<RegisterBodyPartMesh> itemList;
		if (!entry.Meshes.TryGetValue(item.ItemCode, out itemList)) {
			itemList = new List<RegisterBodyPartMesh>();
			entry.Meshes[item.ItemCode] = itemList;
		}
		entry.Meshes[item.ItemCode].Add(item);
	}

	public void SetBodyPartVisible(ECharacterMeshBodyPart bodyPart, ECharacterMeshBodyPartItem item, bool isVisible, int materialVariant)
	{
		InitializeMeshes();
		var part = _bodyPartMeshConfig[bodyPart];
		// The current item is hidden first. Showing item B with variant 2 enables B at variant 2;
		// hiding enables the default at variant 0, whatever item was passed.
		DisableSet(part.Meshes, part.CurrentlyActive);
		if (isVisible) {
			part.CurrentlyActive       = item;
			part.CurrentMaterialVariant = materialVariant;
			EnableSet(part.Meshes, item, materialVariant);
		} else {
			part.CurrentlyActive       = part.DefaultItem;
			EnableSet(part.Meshes, part.DefaultItem, 0);
			part.CurrentMaterialVariant = 0;
		}
		if (_skinManaager) {
		    _skinManaager.Reapply();
		}
	}

	public void HideEverything()
	{
		foreach (var item in _bodyPartMeshConfig) {
			var part = item.Value;
			// Each raw hide sets CurrentlyActive to the hidden item, so after the loop each part
			// points at its last iterated item; OnNetInstantiate overwrites this.
			foreach (var kv in part.Meshes) {
				SetBodyPartVisibleRaw(item.Key, kv.Key, false, part.CurrentMaterialVariant);
			}
		}
		foreach (var item in _meshAttachments) {
			SetAttachmentVisible(item.Key, false);
		}
	}

	/// <summary>
	/// Unlike SetBodyPartVisible, this does not hide the previous item, fall back to the default,
	/// or reapply the skin.
	/// </summary>
	public void SetBodyPartVisibleRaw(ECharacterMeshBodyPart bodyPart, ECharacterMeshBodyPartItem item, bool isVisible, int materialVariant)
	{
		InitializeMeshes();
		var part = _bodyPartMeshConfig[bodyPart];
		if (isVisible) {
			part.CurrentMaterialVariant = materialVariant;
			part.CurrentlyActive       = item;
			EnableSet(part.Meshes, item, materialVariant);
		} else {
			part.CurrentMaterialVariant = 0;
			part.CurrentlyActive       = item;
			DisableSet(part.Meshes, item);
		}
	}

	public static void EnableSet(Dictionary<ECharacterMeshBodyPartItem, List<RegisterBodyPartMesh>> meshes, ECharacterMeshBodyPartItem item, int materialVariant = 0)
	{
		List<RegisterBodyPartMesh> itemList;
		// An item with no registered meshes does nothing.
		if (!meshes.TryGetValue(item, out itemList)) {
			return;
		}
		foreach (var part in itemList) {
			part.Enable(materialVariant);
		}
	}

	public static void DisableSet(Dictionary<ECharacterMeshBodyPartItem, List<RegisterBodyPartMesh>> meshes, ECharacterMeshBodyPartItem item)
	{
		List<RegisterBodyPartMesh> itemList;
		if (!meshes.TryGetValue(item, out itemList)) {
			return;
		}
		foreach (var part in itemList) {
			part.Disable();
		}
	}

	public void OnDestroy()
	{
		// Any attachment or body-part transform still held by the store is destroyed with this
		// manager, but only if the store exists.
		if (!Singleton<DisabledTransformStore>.HasInstance()) {
			return;
		}
		foreach (var item in _meshAttachments) {
			foreach (var transform in item.Value) {
				Singleton<DisabledTransformStore>.Instance.DestroyIfStored(transform);
			}
		}
		foreach (var item in _bodyPartMeshConfig) {
			foreach (var items in item.Value.Meshes) {
				foreach (var mesh in items.Value) {
					Singleton<DisabledTransformStore>.Instance.DestroyIfStored(mesh.transform);
				}
			}
		}
	}
}
