/*
 * Sends a per-object vibration amount and phase offset to the renderer's shader just before each
 * render. All instances share one static MaterialPropertyBlock. Awake finds the renderer and
 * creates the shared block once. OnEnable picks a new random offset in the range 0–100 and clears
 * power. SetPowered chooses between VibrationMultiplier and zero.
 */
using System;
using UnityEngine;

public class VertexColorVibrationMachineComponent : MonoBehaviour, IClientMachineComponent
{
	public void Awake()
	{
		if (this.Renderer == null)
		{
			this.Renderer = base.GetComponent<Renderer>();
		}
		if (VertexColorVibrationMachineComponent.PropertyBlock == null)
		{
			VertexColorVibrationMachineComponent.PropertyBlock = new MaterialPropertyBlock();
		}
	}

	public void OnEnable()
	{
		this._timeOffset = UnityEngine.Random.value * 100f;
		this.SetPowered(false);
	}

	public void SetPowered(bool powered)
	{
		this._powered = powered;
	}

	public void SendMachineMessage(EMachineMessage message, object param = null)
	{
	}

	public void OnWillRenderObject()
	{
		// Both properties are written on every call before the block is applied, so values left by
		// another instance that shares the block never reach this renderer.
		VertexColorVibrationMachineComponent.PropertyBlock.SetFloat("_VibrationAmount", this._powered ? this.VibrationMultiplier : 0f);
		VertexColorVibrationMachineComponent.PropertyBlock.SetFloat("_VibrationOffset", this._timeOffset);
		this.Renderer.SetPropertyBlock(VertexColorVibrationMachineComponent.PropertyBlock);
	}

	public static MaterialPropertyBlock PropertyBlock;

	public float VibrationMultiplier = 1f;

	public Renderer Renderer;

	private bool _powered;

	private float _timeOffset;
}
