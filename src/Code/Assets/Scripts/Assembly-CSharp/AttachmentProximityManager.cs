/*
 * Shows pooled markers for the attachment points of the enabled types that lie in a box around a
 * focus position, and lets a view ray pick the nearest marker. While any type is active, a
 * coroutine runs once each fixed step. It clips the searched box _scannedRange to the 15-unit
 * target cube, pushes each face out by one 0.25 step, and looks up the newly covered cells in
 * ConstructionManager's AttachmentPoints for every active type. It then expires markers left
 * outside the box. SetLocation moves the cube, ActivateType and DeActivateAll start and stop the
 * search, and the register methods track points that change inside the searched box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AttachmentProximityManager : Singleton<AttachmentProximityManager>
{
    /// <summary>
    /// Same value as the literal 15 used for the target cube's edge and for the jump distance in
    /// SetLocation.
    /// </summary>
    public const float SCAN_RANGE = 15f;

    /// <summary>
    /// Same value as the ray length in RaycastAttachmentPoints.
    /// </summary>
    public const float BUILD_CASTDISTANCE = 5f;

    /// <summary>
    /// Same value as the one-step-per-face limit in ExpandScanRange.
    /// </summary>
    public const int MAX_SEARCH_PERFRAME = 1;

    private readonly List<ActiveAnchorVisualisationData> _activeVisualisations;

    /// <summary>
    /// Cells that have a marker, kept in step with _activeVisualisations so that a cell gets at
    /// most one marker; when several active types have a point there, the first one found wins.
    /// </summary>
    private readonly HashSet<long> _visibleCellMap;

    /// <summary>
    /// The box searched so far; it starts at zero size, grows toward _targetBounds and is clipped
    /// back to it when the target moves.
    /// </summary>
    private Bounds _scannedRange;

    private Bounds _targetBounds;

    private Vector3 _position;

    private HashSet<ushort> _activeTypes;

    private bool _isActive;

    /// <summary>
    /// One collider shared by all markers: RaycastAttachmentPoints moves it onto each marker in
    /// turn.
    /// </summary>
    public Collider MagicalAnchorRaycastCollider;

    public Transform MagicalAnchorRaycastColliderTransform;

    private WaitForFixedUpdate _waitCache;

    private Dictionary<int, bool> _authCache;

    public AttachmentProximityManager()
    {
        _activeVisualisations = new List<ActiveAnchorVisualisationData>();
        _visibleCellMap = new HashSet<long>();
        _targetBounds = new Bounds(Vector3.zero, new Vector3(15f, 15f, 15f));
        _activeTypes = new HashSet<ushort>();
        _authCache = new Dictionary<int, bool>();
    }

    public void Start()
    {
        SetLocation(Vector3.zero);
        StartCoroutine(ProcessProximity());
        _waitCache = new WaitForFixedUpdate();
    }

    /// <summary>
    /// Shrinking comes before growing so that growth starts from a box inside the current target.
    /// Expiry comes last so that markers dropped by the shrink go back to the pool in the same
    /// tick.
    /// </summary>
    public IEnumerator ProcessProximity()
    {
        while (true)
        {
            if (_isActive)
            {
                _authCache.Clear();
                ShrinkScanRange();
                ExpandScanRange();
                for (int i = 0; i < _activeVisualisations.Count; i++)
                {
                    ActiveAnchorVisualisationData position = _activeVisualisations[i];
                    if (!_scannedRange.Contains(position.Position))
                    {
                        ExpireItem(i);
                        // ExpireItem shifts the next marker into index i, so i steps back to check
                        // that marker too.
                        i--;
                    }
                }
            }
            yield return _waitCache;
        }
    }

    /// <summary>
    /// Clips _scannedRange to its overlap with _targetBounds. For example, a box spanning x -7.5 to
    /// 7.5 with the target moved 2 units toward +x (x -5.5 to 9.5) becomes x -5.5 to 7.5.
    /// </summary>
    private void ShrinkScanRange()
    {
        _scannedRange.min = new Vector3(Mathf.Max(_scannedRange.min.x, _targetBounds.min.x), Mathf.Max(_scannedRange.min.y, _targetBounds.min.y), Mathf.Max(_scannedRange.min.z, _targetBounds.min.z));
        _scannedRange.max = new Vector3(Mathf.Min(_scannedRange.max.x, _targetBounds.max.x), Mathf.Min(_scannedRange.max.y, _targetBounds.max.y), Mathf.Min(_scannedRange.max.z, _targetBounds.max.z));
    }

    /// <summary>
    /// Pushes each face of _scannedRange that is short of the target out by 0.25, in the order +x,
    /// -x, +z, -z, +y, -y. It looks up only the cells on each new face rather than the whole box,
    /// and later faces include extents widened earlier in the same call. Starting from zero size,
    /// reaching the target's 7.5 half-size takes 30 ticks. Every active type must be a key of
    /// AttachmentPoints, or the indexer throws.
    /// </summary>
    private void ExpandScanRange()
    {
        Dictionary<ushort, Dictionary<long, RotationKeyAttachmentMapping>> attachmentPoints;
        RotationKeyAttachmentMapping rotationKeyAttachmentMapping;
        attachmentPoints = Singleton<ConstructionManager>.Instance.AttachmentPoints;
        int steps = 0;
        // A face short of the target by less than 0.25 still moves the full step (7.4 becomes
        // 7.65); the next shrink pulls it back.
        while (_scannedRange.max.x < _targetBounds.max.x && steps < 1)
        {
            steps++;
            _scannedRange.max = _scannedRange.max + new Vector3(0.250f, 0f, 0f);
            // The 0.01 allowance keeps the last row despite float drift from repeated 0.25
            // additions.
            for (float y = Mathf.Max(_scannedRange.min.y, _targetBounds.min.y); y <= Mathf.Min(_scannedRange.max.y, _targetBounds.max.y) + 0.01f; y = y + 0.250f)
            {
                for (float z = Mathf.Max(_scannedRange.min.z, _targetBounds.min.z); z <= Mathf.Min(_scannedRange.max.z, _targetBounds.max.z) + 0.01f; z = z + 0.250f)
                {
                    long cell = ConstructionUtilities.GetCell(new Vector3(_scannedRange.max.x, y, z));
                    foreach (ushort type in _activeTypes)
                    {
                        if (!attachmentPoints[type].TryGetValue(cell, out rotationKeyAttachmentMapping))
                        {
                            continue;
                        }
                        AddVisiblePoint(cell, rotationKeyAttachmentMapping, type);
                    }
                }
            }
        }
        steps = 0;
        while (_scannedRange.min.x > _targetBounds.min.x && steps < 1)
        {
            steps++;
            _scannedRange.min = _scannedRange.min + new Vector3(-0.250f, 0f, 0f);
            for (float y = Mathf.Max(_scannedRange.min.y, _targetBounds.min.y); y <= Mathf.Min(_scannedRange.max.y, _targetBounds.max.y) + 0.01f; y = y + 0.250f)
            {
                for (float z = Mathf.Max(_scannedRange.min.z, _targetBounds.min.z); z <= Mathf.Min(_scannedRange.max.z, _targetBounds.max.z) + 0.01f; z = z + 0.250f)
                {
                    long cell = ConstructionUtilities.GetCell(new Vector3(_scannedRange.min.x, y, z));
                    foreach (ushort type in _activeTypes)
                    {
                        if (!attachmentPoints[type].TryGetValue(cell, out rotationKeyAttachmentMapping))
                        {
                            continue;
                        }
                        AddVisiblePoint(cell, rotationKeyAttachmentMapping, type);
                    }
                }
            }
        }
        steps = 0;
        while (_scannedRange.max.z < _targetBounds.max.z && steps < 1)
        {
            steps++;
            _scannedRange.max = _scannedRange.max + new Vector3(0f, 0f, 0.250f);
            for (float y = Mathf.Max(_scannedRange.min.y, _targetBounds.min.y); y <= Mathf.Min(_scannedRange.max.y, _targetBounds.max.y) + 0.01f; y = y + 0.250f)
            {
                for (float x = _scannedRange.min.x; x <= _scannedRange.max.x + 0.01f; x = x + 0.250f)
                {
                    long cell = ConstructionUtilities.GetCell(new Vector3(x, y, _scannedRange.max.z));
                    foreach (ushort type in _activeTypes)
                    {
                        if (!attachmentPoints[type].TryGetValue(cell, out rotationKeyAttachmentMapping))
                        {
                            continue;
                        }
                        AddVisiblePoint(cell, rotationKeyAttachmentMapping, type);
                    }
                }
            }
        }
        steps = 0;
        while (_scannedRange.min.z > _targetBounds.min.z && steps < 1)
        {
            steps++;
            _scannedRange.min = _scannedRange.min + new Vector3(0f, 0f, -0.250f);
            for (float y = Mathf.Max(_scannedRange.min.y, _targetBounds.min.y); y <= Mathf.Min(_scannedRange.max.y, _targetBounds.max.y) + 0.01f; y = y + 0.250f)
            {
                for (float x = Mathf.Max(_scannedRange.min.x, _targetBounds.min.x); x <= Mathf.Min(_scannedRange.max.x, _targetBounds.max.x) + 0.01f; x = x + 0.250f)
                {
                    long cell = ConstructionUtilities.GetCell(new Vector3(x, y, _scannedRange.min.z));
                    foreach (ushort type in _activeTypes)
                    {
                        if (!attachmentPoints[type].TryGetValue(cell, out rotationKeyAttachmentMapping))
                        {
                            continue;
                        }
                        AddVisiblePoint(cell, rotationKeyAttachmentMapping, type);
                    }
                }
            }
        }
        steps = 0;
        while (_scannedRange.max.y < _targetBounds.max.y && steps < 1)
        {
            steps++;
            _scannedRange.max = _scannedRange.max + new Vector3(0f, 0.250f, 0f);
            for (float z = Mathf.Max(_scannedRange.min.z, _targetBounds.min.z); z <= Mathf.Min(_scannedRange.max.z, _targetBounds.max.z) + 0.01f; z = z + 0.250f)
            {
                for (float x = Mathf.Max(_scannedRange.min.x, _targetBounds.min.x); x <= Mathf.Min(_scannedRange.max.x, _targetBounds.max.x) + 0.01f; x = x + 0.250f)
                {
                    long cell = ConstructionUtilities.GetCell(new Vector3(x, _scannedRange.max.y, z));
                    foreach (ushort type in _activeTypes)
                    {
                        if (!attachmentPoints[type].TryGetValue(cell, out rotationKeyAttachmentMapping))
                        {
                            continue;
                        }
                        AddVisiblePoint(cell, rotationKeyAttachmentMapping, type);
                    }
                }
            }
        }
        steps = 0;
        while (_scannedRange.min.y > _targetBounds.min.y && steps < 1)
        {
            steps++;
            _scannedRange.min = _scannedRange.min + new Vector3(0f, -0.250f, 0f);
            for (float z = Mathf.Max(_scannedRange.min.z, _targetBounds.min.z); z <= Mathf.Min(_scannedRange.max.z, _targetBounds.max.z) + 0.01f; z = z + 0.250f)
            {
                for (float x = Mathf.Max(_scannedRange.min.x, _targetBounds.min.x); x <= Mathf.Min(_scannedRange.max.x, _targetBounds.max.x) + 0.01f; x = x + 0.250f)
                {
                    long cell = ConstructionUtilities.GetCell(new Vector3(x, _scannedRange.min.y, z));
                    foreach (ushort type in _activeTypes)
                    {
                        if (!attachmentPoints[type].TryGetValue(cell, out rotationKeyAttachmentMapping))
                        {
                            continue;
                        }
                        AddVisiblePoint(cell, rotationKeyAttachmentMapping, type);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tests the ray against each marker in turn and keeps the nearest hit within 5 units; on equal
    /// distances the earlier marker wins. With no hit it returns false, with type set to the
    /// "Disabled" type, an empty point and null data. The shared collider is left on the last
    /// marker.
    /// </summary>
    public bool RaycastAttachmentPoints(Vector3 eyePosition, Vector3 direction, out AttachmentPoint point, out RotationKeyAttachmentMapping data, out ushort type)
    {
        var found = false;
        float closestDistance = 3.40282347E+38f;
        var items = _activeVisualisations;
        type = AttachmentPointTypeManager.Get("Disabled");
        point = new AttachmentPoint();
        data = null;
        for (int i = 0; i < items.Count; i++)
        {
            MagicalAnchorRaycastColliderTransform.position = items[i].Position;
            RaycastHit hit;
            if (!MagicalAnchorRaycastCollider.Raycast(new Ray(eyePosition, direction), out hit, 5f) || closestDistance <= hit.distance)
            {
                continue;
            }
            point = items[i].AttachmentPoint;
            closestDistance = hit.distance;
            type = items[i].AttachmentPoint.Type;
            data = items[i].Data;
            found = true;
        }
        return found;
    }

    /// <summary>
    /// Skips a cell that already has a marker or a point that is not visible. The pooled object is
    /// the pipe kind for "LiquidPipe" and "WirePipe" types and the plain kind otherwise. That kind
    /// is stored so the object can be returned to the same pool.
    /// </summary>
    private void AddVisiblePoint(long cell, RotationKeyAttachmentMapping point, ushort type)
    {
        if (_visibleCellMap.Contains(cell))
        {
            return;
        }
        if (!point.IsVisible())
        {
            return;
        }
        var visualisation = new ActiveAnchorVisualisationData();
        var typeName = "";
        var position = visualisation;
        position.Position = ConstructionUtilities.GetVectorFromCell(cell);
        position.Cell = cell;
        position.Data = point;
        visualisation = position;
        visualisation.AttachmentPoint = new AttachmentPoint()
        {
            Position = visualisation.Position,
            Type = type
        };
        visualisation.AnchorpointType = EPooledObjectType.AnchorpointVisualisation;
        typeName = AttachmentPointTypeManager.Get(type);
        if (typeName == "LiquidPipe" || typeName == "WirePipe")
        {
            visualisation.AnchorpointType = EPooledObjectType.AnchorpointVisualisationPipe;
        }
        visualisation.Transform = Singleton<GameObjectPool>.Instance.GetPooledObject(visualisation.AnchorpointType).transform;
        visualisation.Transform.gameObject.SetActive(true);
        visualisation.Transform.position = visualisation.Position;
        _activeVisualisations.Add(visualisation);
        _visibleCellMap.Add(cell);
    }

    /// <summary>
    /// Removes the marker from both collections together and hands its object back to the pool it
    /// came from.
    /// </summary>
    private void ExpireItem(int index)
    {
        var item = _activeVisualisations[index];
        _visibleCellMap.Remove(item.Cell);
        _activeVisualisations.RemoveAt(index);
        Singleton<GameObjectPool>.Instance.ReturnObject(item.Transform.gameObject, item.AnchorpointType);
    }

    /// <summary>
    /// Recentres the target on the quantized position. If the searched box's centre is more than 15
    /// units away, the box collapses to a point there and the search restarts. A jump from the
    /// origin to (20, 0, 0) therefore restarts it, while a 2-unit move keeps the box for the next
    /// shrink to trim.
    /// </summary>
    public void SetLocation(Vector3 position)
    {
        _position = ConstructionUtilities.QuantizePosition(position);
        _targetBounds.center = _position;
        if ((_scannedRange.center - _position).magnitude > 15f)
        {
            _scannedRange = new Bounds(_position, Vector3.zero);
        }
    }

    /// <summary>
    /// A type that is already enabled is ignored. _scannedRange is not reset, so cells it already
    /// covers are not searched for the new type.
    /// </summary>
    public void ActivateType(ushort type)
    {
        if (_activeTypes.Contains(type))
        {
            return;
        }
        _activeTypes.Add(type);
        _isActive = true;
    }

    /// <summary>
    /// Does nothing if the search is already off. Otherwise it collapses _scannedRange to zero size
    /// at its current centre and drops all types and markers. Objects go back only while the pool
    /// exists, but the lists are cleared either way.
    /// </summary>
    public void DeActivateAll()
    {
        if (!_isActive)
        {
            return;
        }
        _isActive = false;
        _scannedRange.size = Vector3.zero;
        _activeTypes.Clear();
        if (Singleton<GameObjectPool>.HasInstance())
        {
            for (int i = 0; i < _activeVisualisations.Count; i++)
            {
                Singleton<GameObjectPool>.Instance.ReturnObject(_activeVisualisations[i].Transform.gameObject, _activeVisualisations[i].AnchorpointType);
            }
        }
        _activeVisualisations.Clear();
        _visibleCellMap.Clear();
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireCube(_scannedRange.center, _scannedRange.size);
    }

    /// <summary>
    /// Adds a marker only when the search is on, the type is enabled and the cell is inside the
    /// searched box; cells outside it are found when the box grows over them.
    /// </summary>
    public void RegisterAttachmentPoint(long cell, ushort type, RotationKeyAttachmentMapping attachmentPoint)
    {
        Vector3 vectorFromCell = ConstructionUtilities.GetVectorFromCell(cell);
        if (this._isActive && this._activeTypes.Contains(type) && this._scannedRange.Contains(vectorFromCell))
        {
            AddVisiblePoint(cell, attachmentPoint, type);
        }
    }

    /// <summary>
    /// Matches the marker by cell alone, so it removes whatever marker that cell has, whichever
    /// enabled type it came from.
    /// </summary>
    public void UnRegisterAttachmentPoint(long cell, ushort type)
    {
        Vector3 vectorFromCell = ConstructionUtilities.GetVectorFromCell(cell);
        if (this._isActive && this._activeTypes.Contains(type) && this._scannedRange.Contains(vectorFromCell))
        {
            int num = this._activeVisualisations.FindIndex((ActiveAnchorVisualisationData x) => x.Cell == cell);
            if (num >= 0)
            {
                ExpireItem(num);
            }
        }
    }
}
