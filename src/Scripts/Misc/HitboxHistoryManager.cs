/*
 * Keeps a time-indexed history of position and rotation for each hitbox found under a networked
 * entity, so hit claims can be checked against where a hitbox was at an earlier entity time. Awake
 * builds the containers once, NetworkStart clears their histories, and WriteHistory and
 * ReadyForWrite store the current transforms for a tick. Verification moves a hitbox's transform
 * to its recorded pose, raycasts its collider, and then restores the live pose before returning.
 * VerifyHitAny tests every hitbox and keeps the hit nearest the ray origin.
 */
using System.Collections.Generic;
using UnityEngine;

public class HitboxHistoryRow
{
	public Vector3 Position;

	public Quaternion Rotation;
}

public class HitboxHistoryContainer
{
	public HistoryBufferSeq<HitboxHistoryRow> History;

	public Transform Transform;

	public Collider Collider;

	public EHitboxItem HitBox;
}

public class HitboxHistoryManager : NetworkEntityComponentBase
{
    private Dictionary<EHitboxItem, HitboxHistoryContainer> _hitBoxLookup;

    private List<HitboxHistoryContainer> _hitBoxes;

    private bool _waitingForWrite;

    private int _writeTime;

    public bool Verify;

    private Transform _transform;

    public void Awake()
    {
        // If two child hitboxes share an Item, the lookup keeps the later one, while _hitBoxes
        // still holds both.
        _hitBoxLookup = new Dictionary<EHitboxItem, HitboxHistoryContainer>(new EHitboxItemComparer());
        _hitBoxes = new List<HitboxHistoryContainer>();
        HitboxIdentifier[] componentsInChildren = GetComponentsInChildren<HitboxIdentifier>();
		_transform = transform;
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            HitboxHistoryContainer hitboxHistoryContainer = new HitboxHistoryContainer
            {
                Transform = componentsInChildren[i].transform,
                Collider = componentsInChildren[i].GetComponent<Collider>(),
                History = new HistoryBufferSeq<HitboxHistoryRow>(),
                HitBox = componentsInChildren[i].Item
            };
            _hitBoxLookup[componentsInChildren[i].Item] = hitboxHistoryContainer;
            _hitBoxes.Add(hitboxHistoryContainer);
        }
    }

    protected override void NetworkStart()
    {
        // Clearing the pending write means ReadyForWrite does nothing until WriteHistory runs
        // again for this spawn.
        _writeTime = 0;
        _waitingForWrite = false;
        for (int i = 0; i < _hitBoxes.Count; i++)
        {
            _hitBoxes[i].History.Clear();
        }
    }

    /// <summary>
    /// The indexer throws KeyNotFoundException for an item that no child hitbox declares. VerifyHit
    /// uses TryGetValue instead.
    /// </summary>
    public Transform GetHitboxTransform(EHitboxItem item)
    {
        HitboxHistoryContainer hitboxHistoryContainer = _hitBoxLookup[item];
        return hitboxHistoryContainer.Transform;
    }

    public void WriteHistory(int entityTime)
    {
        for (int i = 0; i < _hitBoxes.Count; i++)
        {
            HitboxHistoryContainer hitboxHistoryContainer = _hitBoxes[i];
            // GetForSave returns the slot for entityTime, and its Data is filled in place.
            HistoryBufferTimeContainerSeq<HitboxHistoryRow> forSave = hitboxHistoryContainer.History.GetForSave(entityTime);
			forSave.Data.Position = hitboxHistoryContainer.Transform.position;
			forSave.Data.Rotation = hitboxHistoryContainer.Transform.rotation;
        }
        // Remembers the tick so that ReadyForWrite can overwrite the same slot with the transforms
        // as they are when it is called.
        _waitingForWrite = true;
        _writeTime = entityTime;
    }

    public HitboxHistoryRow GetRowData(int entityTime, EHitboxItem item, out Collider outCollider)
    {
        HitboxHistoryContainer hitboxHistoryContainer = _hitBoxLookup[item];
        outCollider = hitboxHistoryContainer.Collider;
        return hitboxHistoryContainer.History.GetTime(entityTime, false);
    }

    public bool VerifyHit(int targetHitTime, EHitboxItem item, Vector3 origin, Vector3 direction, out HitInfo hitInfo, out Vector3 offset)
    {
        HitboxHistoryContainer hitboxHistoryContainer;
        if (!_hitBoxLookup.TryGetValue(item, out hitboxHistoryContainer))
        {
            hitInfo = default(HitInfo);
            offset = Vector3.zero;
            return false;
        }
        return VerifyContainer(hitboxHistoryContainer, targetHitTime, origin, direction, out hitInfo, out offset);
    }

    public bool VerifyHitAny(int targetHitTime, Vector3 origin, Vector3 direction, out HitInfo hitInfo, out Vector3 offset, out EHitboxItem item)
    {
        hitInfo = default(HitInfo);
        offset = Vector3.zero;
        item = EHitboxItem.None;
        float bestDistance = float.MaxValue;
        for (int i = 0; i < _hitBoxes.Count; i++)
        {
            HitInfo candidate;
            Vector3 candidateOffset;
            if (!VerifyContainer(_hitBoxes[i], targetHitTime, origin, direction, out candidate, out candidateOffset))
            {
                continue;
            }
            // Squared distance is enough for comparing. The hit point nearest the origin wins, and
            // on a tie the earlier hitbox in _hitBoxes is kept.
            float distance = (candidate.Point - origin).sqrMagnitude;
            if (distance < bestDistance)
            {
                bestDistance = distance;
                hitInfo = candidate;
                offset = candidateOffset;
                item = _hitBoxes[i].HitBox;
            }
        }
        // None means no hit, so a hitbox whose own item is None is never reported, even when its
        // collider is hit.
        return item != EHitboxItem.None;
    }

    private bool VerifyContainer(HitboxHistoryContainer container, int targetHitTime, Vector3 origin, Vector3 direction, out HitInfo hitInfo, out Vector3 offset)
    {
        hitInfo = default(HitInfo);
        offset = Vector3.zero;
        // A missing row for the target time, or a missing collider, counts as a miss.
        HitboxHistoryRow row = container.History.GetTime(targetHitTime, true);
        if (row == null || container.Collider == null)
        {
            return false;
        }
        Vector3 nowPosition = container.Transform.position;
        Quaternion nowRotation = container.Transform.rotation;
        // The raycast runs while the transform holds the recorded pose, and the live pose is put
        // back right after it.
        container.Transform.position = row.Position;
        container.Transform.rotation = row.Rotation;
        // Casts along direction and, if that misses, along the opposite direction, so a collider
        // behind the origin also counts as hit.
        RaycastHit hit;
        // the claim's line through the origin (melee claims cast from the blade's tip, projectiles from before the hit)
        bool isHit = container.Collider.Raycast(new Ray(origin, direction), out hit, Mathf.Infinity) || container.Collider.Raycast(new Ray(origin, -direction), out hit, Mathf.Infinity);
        container.Transform.position = nowPosition;
        container.Transform.rotation = nowRotation;
        if (!isHit)
        {
            return false;
        }
        hitInfo = new HitInfo(hit);
        hitInfo.HitBox = container.HitBox;
        // How far the hitbox has moved since the recorded tick, e.g. recorded at (0,0,0) and now
        // at (1,0,2) gives (1,0,2).
        offset = nowPosition - row.Position;
        return true;
    }

    public void ReadyForWrite()
    {
        // Only after WriteHistory: saves the slot for _writeTime again with the current
        // transforms, overwriting what WriteHistory stored there.
        if (_waitingForWrite)
        {
            for (int i = 0; i < _hitBoxes.Count; i++)
            {
                HitboxHistoryContainer hitboxHistoryContainer = _hitBoxes[i];
                HistoryBufferTimeContainerSeq<HitboxHistoryRow> forSave = hitboxHistoryContainer.History.GetForSave(_writeTime);
                forSave.Data.Position = hitboxHistoryContainer.Transform.position;
                forSave.Data.Rotation = hitboxHistoryContainer.Transform.rotation;
            }
        }
    }

    [ContextMenu("log hitbox lookup dictionary")]
    public void DumpHitboxLookup()
    {
        string text = "HitboxLookup contents:";
        Dictionary<EHitboxItem, HitboxHistoryContainer>.Enumerator enumerator = _hitBoxLookup.GetEnumerator();
        while (enumerator.MoveNext())
        {
            KeyValuePair<EHitboxItem, HitboxHistoryContainer> current = enumerator.Current;
            text = text + "\n" + current.Key + ", " + current.Value.Transform.name;
        }
		text += "\nend of hitbox lookup";
        Debug.Log(text);
    }
}
