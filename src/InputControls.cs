using System;
using UnityEngine;
using uLink;

/// <summary>
/// WriteToStream/ReadFromStream must maintain the same size byte field for each bool.
/// 
/// 0 : _forward
///	1 : _backward
///	2 : _left
///	3 : _right
///	4 : _jump
///	5 : _crouch
///	6 : _Sprint
///	7 : _primary
///	8 : _secondary
///	9 : _hotbar1
///	10 : _hotbar2
///	11 : _hotbar3
///	12 : _hotbar4
///	13 : _hotbar5
///	14 : _hotbar6
///	15 : _hotbar7
///	16 : _hotbar8
///	17 : _mouseWheelDown
///	18 : _mouseWheelUp
///	19 : _dropItem
///	20 : _reload
///	21 : _pickupAll
///	22 : _Ckey
///	23 : _chat
///	24 : _altEquip
///	25 : _use
/// </summary>
[System.Serializable]
public struct InputControls
{
	/// <summary>
	/// Field order here is free, but each button's bit is fixed by the shifts in WriteToStream and
	/// ReadFromStream. ChangePerspective uses bit 26 and PrimaryTrigger uses bit 27.
	/// </summary>
	public bool Forward;
	public bool Backward;
	public bool StrafeLeft;
	public bool StrafeRight;
	public bool Jump;
	public bool Crouch;
	public bool Sprint;
	public bool Primary;
	public bool Secondary;
    /// <summary>
    /// DO NOT USE DIRECTLY! USE THE FUNCTION GetHotbarButton(int i);
    /// </summary>
    public bool Hotbar1;
    /// <summary>
    /// DO NOT USE DIRECTLY! USE THE FUNCTION GetHotbarButton(int i);
    /// </summary>
    public bool Hotbar2;
    /// <summary>
    /// DO NOT USE DIRECTLY! USE THE FUNCTION GetHotbarButton(int i);
    /// </summary>
    public bool Hotbar3;
    /// <summary>
    /// DO NOT USE DIRECTLY! USE THE FUNCTION GetHotbarButton(int i);
    /// </summary>
    public bool Hotbar4;
    /// <summary>
    /// DO NOT USE DIRECTLY! USE THE FUNCTION GetHotbarButton(int i);
    /// </summary>
    public bool Hotbar5;
    /// <summary>
    /// DO NOT USE DIRECTLY! USE THE FUNCTION GetHotbarButton(int i);
    /// </summary>
    public bool Hotbar6;
    /// <summary>
    /// DO NOT USE DIRECTLY! USE THE FUNCTION GetHotbarButton(int i);
    /// </summary>
    public bool Hotbar7;
    /// <summary>
    /// DO NOT USE DIRECTLY! USE THE FUNCTION GetHotbarButton(int i);
    /// </summary>
    public bool Hotbar8;
	public bool MouseWheelDown;
	public bool MouseWheelUp;
	public bool DropItem;
	public bool Reload;
	public bool PickupAll;
	public bool CKey;
	public bool Chat;
	public bool AltEquip;
	public bool Use;
    public bool ChangePerspective;
	public Vector3 DirectionVector;
	public bool PrimaryTrigger;


	/// <summary>
	/// Packs every button into one 32-bit int and then writes DirectionVector. ReadFromStream must
	/// read them in this same order. Bits 28 to 31 are always zero, so four more buttons fit
	/// without changing the wire size.
	/// </summary>
	public static void WriteToStream(uLink.BitStream stream, ref InputControls input)
	{
		// For example, holding Forward (bit 0) and Jump (bit 4) gives 1 | 16 = 17.
		var buttons = 0;

		buttons |= input.Forward ? 1 : 0;
		buttons |= (input.Backward ? 1 : 0) << 1;
		buttons |= (input.StrafeLeft ? 1 : 0) << 2;
		buttons |= (input.StrafeRight ? 1 : 0) << 3;
		buttons |= (input.Jump ? 1 : 0) << 4;
		buttons |= (input.Crouch ? 1 : 0) << 5;
		buttons |= (input.Sprint ? 1 : 0) << 6;
		buttons |= (input.Primary ? 1 : 0) << 7;
		buttons |= (input.Secondary ? 1 : 0) << 8;
		buttons |= (input.Hotbar1 ? 1 : 0) << 9;
		buttons |= (input.Hotbar2 ? 1 : 0) << 10;
		buttons |= (input.Hotbar3 ? 1 : 0) << 11;
		buttons |= (input.Hotbar4 ? 1 : 0) << 12;
		buttons |= (input.Hotbar5 ? 1 : 0) << 13;
		buttons |= (input.Hotbar6 ? 1 : 0) << 14;
		buttons |= (input.Hotbar7 ? 1 : 0) << 15;
		buttons |= (input.Hotbar8 ? 1 : 0) << 16;
		buttons |= (input.MouseWheelDown ? 1 : 0) << 17;
		buttons |= (input.MouseWheelUp ? 1 : 0) << 18;
		buttons |= (input.DropItem ? 1 : 0) << 19;
		buttons |= (input.Reload ? 1 : 0) << 20;
		buttons |= (input.PickupAll ? 1 : 0) << 21;
		buttons |= (input.CKey ? 1 : 0) << 22;
		buttons |= (input.Chat ? 1 : 0) << 23;
		buttons |= (input.AltEquip ? 1 : 0) << 24;
        buttons |= (input.Use ? 1 : 0) << 25;
        buttons |= (input.ChangePerspective ? 1 : 0) << 26;
        buttons |= (input.PrimaryTrigger ? 1 : 0) << 27;
		stream.WriteInt32(buttons);
		stream.Write(input.DirectionVector);
	}

	/// <summary>
	/// Assigns every field, so whatever result held before is fully overwritten.
	/// </summary>
	public static void ReadFromStream(uLink.BitStream stream, ref InputControls result)
	{
		// Bit n here must match shift n in WriteToStream, or buttons arrive swapped.
		var buttons = stream.ReadInt32();

		result.Forward = ((buttons & (1 << 0)) != 0);
		result.Backward = ((buttons & (1 << 1)) != 0);
		result.StrafeLeft = ((buttons & (1 << 2)) != 0);
		result.StrafeRight = ((buttons & (1 << 3)) != 0);
		result.Jump = ((buttons & (1 << 4)) != 0);
		result.Crouch = ((buttons & (1 << 5)) != 0);
		result.Sprint = ((buttons & (1 << 6)) != 0);
		result.Primary = ((buttons & (1 << 7)) != 0);
		result.Secondary = ((buttons & (1 << 8)) != 0);
		result.Hotbar1 = ((buttons & (1 << 9)) != 0);
		result.Hotbar2 = ((buttons & (1 << 10)) != 0);
		result.Hotbar3 = ((buttons & (1 << 11)) != 0);
		result.Hotbar4 = ((buttons & (1 << 12)) != 0);
		result.Hotbar5 = ((buttons & (1 << 13)) != 0);
		result.Hotbar6 = ((buttons & (1 << 14)) != 0);
		result.Hotbar7 = ((buttons & (1 << 15)) != 0);
		result.Hotbar8 = ((buttons & (1 << 16)) != 0);
		result.MouseWheelDown = ((buttons & (1 << 17)) != 0);
		result.MouseWheelUp = ((buttons & (1 << 18)) != 0);
		result.DropItem = ((buttons & (1 << 19)) != 0);
		result.Reload = ((buttons & (1 << 20)) != 0);
		result.PickupAll = ((buttons & (1 << 21)) != 0);
		result.CKey = ((buttons & (1 << 22)) != 0);
		result.Chat = ((buttons & (1 << 23)) != 0);
		result.AltEquip = ((buttons & (1 << 24)) != 0);
        result.Use = ((buttons & (1 << 25)) != 0);
        result.ChangePerspective = ((buttons & (1 << 26)) != 0);
        result.PrimaryTrigger = ((buttons & (1 << 27)) != 0);

        // The vector comes after the int, just as it is written.
        result.DirectionVector = stream.ReadVector3();
	}

    /// <summary>
    /// The index is 1-based. 0, negatives and anything above 8 return false instead of throwing.
    /// </summary>
    public bool GetHotbarButton(int i)
    {
        switch (i)
        {
            case 1: 
                return Hotbar1;
            case 2:
                return Hotbar2;
            case 3:
                return Hotbar3;
            case 4:
                return Hotbar4;
            case 5:
                return Hotbar5;
            case 6:
                return Hotbar6;
            case 7:
                return Hotbar7;
            case 8:
                return Hotbar8;
            default:
                return false;
        }
    }
}
