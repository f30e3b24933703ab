/*
 * Client-side structure manager that turns server RPCs into StructureCommandBufferRow entries
 * appended to BufferRows and processed through FlushQueue, or applies them directly during the
 * initial sync. On instantiation it registers with ConstructionManager under its ownership cell.
 * It also receives dynamic costs and batch-mode toggles, and caches an authorisation flag answered
 * by the server.
 */
using UnityEngine;
using System;
using uLink;

/// <summary>
/// Construction managers are replicated onto players, in order that construction attachments can be spawned on the 
/// client-side
/// </summary>
public class StructureManagerProxy : StructureManager
{
    /// <summary>
    /// How often does this structure check its authorisation?
    /// </summary>
    private const float AuthCheckFrequency = 60f;

    /// <summary>
    /// Last value sent by the server through SendAuthCheck; false until a reply arrives.
    /// </summary>
    private bool _isAuth;
    private float _lastAuthCheck;

    public StructureManagerProxy()
        : base()
    {

    }

    public override void OnNetInstantiate()
    {
        base.OnNetInstantiate();
        Singleton<ConstructionManager>.Instance.RegisterStructureManager(
            ConstructionUtilities.GetOwnershipCell(transform.position), this);
        _isAuth = false;
        // float.MinValue keeps the first IsAuthorised call past the 60 second window, so it sends
        // a request.
        _lastAuthCheck = float.MinValue;
    }

    [uLink.RPC]
    public void RemoveAttachmentRPC(long cell)
    {
        // Only clients queue the removal; it is appended after any rows already buffered.
        if (uLink.Network.isServer)
            return;

        BufferRows.AddLast(new StructureCommandBufferRow { CommandType = StructureCommandBufferRow.ECommandType.Removal, Cell = cell });
        FlushQueue(5);
    }

    [uLink.RPC]
    public void RPCUpdateDynamicCosts(uLink.BitStream stream)
    {
        // Stream holds a count, then pairs of int32 cost type and uint32 cost, each overwriting
        // that entry.
        int costCount = stream.ReadInt32();
        for (int i = 0; i < costCount; i++)
        {
            EStructureCostType costType = (EStructureCostType)stream.ReadInt32();
            uint cost = stream.ReadUInt32();
            StructureCosts[costType] = cost;
        }
    }
    

    [uLink.RPC]
    private void AP(
        ConstructionAttachmentIdentifier prefabId, 
        long cell, 
        sbyte rotationKey, 
        byte localAttachmentIndex, 
        ushort focusedType)
    {
      // The as cast gives null when the working instance is not a StaticConstructionAttachment.
      var prefab = Singleton<ConstructionAttachmentManager>.Instance
            .GetConstructionAttachmentWorkingInstance(prefabId, focusedType) as StaticConstructionAttachment;

      BufferRows.AddLast(new StructureCommandBufferRow
      {
        Cell = cell,
        CommandType = StructureCommandBufferRow.ECommandType.Attachment,
        LocalAttachmentIndex = localAttachmentIndex,
        Prefab = prefab,
        RotationKey = rotationKey,
        Type = focusedType
      });
      FlushQueue(5);
    }

    [uLink.RPC]
    public void UpdateAttachmentRPC(uLink.BitStream stream)
    {
        if (uLink.Network.isServer)
        {
            Debug.LogError("This should never be called on the server!");
            return;
        }
        // Each row is an int64 cell followed by AttachmentProperties read from the same stream, so
        // properties must be fully read before the next cell.
        int attachmentCount = stream.ReadInt32();
        for (int i = 0; i < attachmentCount; i++)
        {
            long cell = stream.ReadInt64();
            StructureCommandBufferRow bufferRow =
                new StructureCommandBufferRow
                {
                    CommandType = StructureCommandBufferRow.ECommandType.Update,
                    Cell = cell,
                    Properties = new AttachmentProperties(stream)
                };
            BufferRows.AddLast(bufferRow);
        }
        FlushQueue(attachmentCount);
    }

    /// <summary>
    /// Receives all the building parts of the structure, so the client can spawn them. Assumes 
    /// structure is still loading
    /// </summary>
    [RPC]
    public void RPCInitClient(uLink.BitStream stream)
    {
        if (uLink.Network.isServer)
            return;

        //Flag to clients the sync is recieved
        Singleton<ConstructionManager>.Instance.SyncReceived = true;

        // Adds 5% progress and wraps it back below 1, e.g. 0.98 becomes 1.03 then 0.03.
        Singleton<GameManager>.Instance.LoadingProgress += 0.05f;
        while (Singleton<GameManager>.Instance.LoadingProgress > 1f)
        {
            Singleton<GameManager>.Instance.LoadingProgress -= 1f;
        }

        try
        {
            int attachmentCount = stream.ReadInt32();
            // With nothing to attach, the buffered commands are still processed.
            if (attachmentCount == 0)
            {
                //There's nothing to process. This is fine
                ProcessCommandBuffer();
                return;
            }

            Singleton<ConsoleManager>.Instance.AppendLine(".");

            //Activate Batch Mode, we don't want to update navmeshes here
            BeginBatchMode();

            for (int i = 0; i < attachmentCount; i++)
            {
                ushort attachmentIndex = stream.ReadUInt16();
                ConstructionAttachmentIdentifier identifierFromIndex =
                    Singleton<ConstructionAttachmentManager>.Instance.GetIdentifierFromIndex(attachmentIndex);
                ushort focusType = stream.ReadUInt16();
                StaticConstructionAttachment prefab =
                    Singleton<ConstructionAttachmentManager>.Instance.GetConstructionAttachmentWorkingInstance(identifierFromIndex, focusType) as StaticConstructionAttachment;
                
                // Initializer members are evaluated in written order, which fixes the wire order
                // of cell, rotation, local index, then properties.
                StructureCommandBufferRow attachment =
                    new StructureCommandBufferRow
                        {
                            Cell = stream.ReadInt64(),
                            CommandType = StructureCommandBufferRow.ECommandType.Attachment,
                            Prefab = prefab,
                            RotationKey = stream.ReadSByte(),
                            LocalAttachmentIndex = stream.ReadByte(),
                            Type = focusType,
                            Properties = new AttachmentProperties(stream)
                        };

                // Initial-sync rows are applied directly instead of going through BufferRows.
                AttachInternal(attachment);
            }

        }
        catch (Exception e)
        {
            // Any read or attach failure is logged with position and message rather than
            // propagated.
            Debug.Log(string.Format("Exception thrown initializing structure at {0}\nAttachment count was {1}\n{2}", 
                transform.position, 
                GetAttachmentCount(),
                e.Message), this);
        }
    }

    #region BatchMode

    [RPC]
    public void BeginBatchModeRPC()
    {
        BeginBatchMode();
    }

    [RPC]
    public void EndBatchModeRPC()
    {
        EndBatchMode();
    }
    #endregion

    /// <summary>
    /// Calls an RPC to the server to check if we're authorised to build here. 
    /// Caches the result for AuthCheckFrequency
    /// </summary>
    public bool IsAuthorised(int ownershipCell)
    {
        // Returns the cached flag and sends at most one request per 60 seconds; the reply comes
        // back through SendAuthCheck, so the first call returns false.
        float time = Time.time;
        if (time > _lastAuthCheck + AuthCheckFrequency)
        {
            RPC("RequestAuthCheck", uLink.RPCMode.Server);
            _lastAuthCheck = time;
        }

        return _isAuth;
    }

    [RPC]
    public void SendAuthCheck(bool isAuth)
    {
        _isAuth = isAuth;
    }
}
