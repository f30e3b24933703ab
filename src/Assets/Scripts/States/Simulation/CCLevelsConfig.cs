/*
 * Holds the settings of a Colorful Levels effect as twenty plain floats. For each channel (L, R,
 * G, B) it keeps input min, max and gamma, plus output min and max. Read copies them out of an
 * effect, and Apply writes them back as Vector3 (min, max, gamma) and Vector2 (min, max) pairs.
 * Lerp blends two snapshots field by field, so a change can be spread over time. SetDefault fills
 * in full 0–255 ranges with gamma 1, while default(CCLevelsConfig) leaves every field at zero.
 */
using System;
using Colorful;
using UnityEngine;

[Serializable]
public struct CCLevelsConfig
{
	/// <summary>
	/// Every channel gets input and output 0–255 with gamma 1. This differs from
	/// default(CCLevelsConfig), which is all zeros.
	/// </summary>
	public void SetDefault()
	{
		this.inputMinL = 0f;
		this.inputMaxL = 255f;
		this.inputGammaL = 1f;
		this.inputMinR = 0f;
		this.inputMaxR = 255f;
		this.inputGammaR = 1f;
		this.inputMinG = 0f;
		this.inputMaxG = 255f;
		this.inputGammaG = 1f;
		this.inputMinB = 0f;
		this.inputMaxB = 255f;
		this.inputGammaB = 1f;
		this.outputMinL = 0f;
		this.outputMaxL = 255f;
		this.outputMinR = 0f;
		this.outputMaxR = 255f;
		this.outputMinG = 0f;
		this.outputMaxG = 255f;
		this.outputMinB = 0f;
		this.outputMaxB = 255f;
	}

	public static CCLevelsConfig Lerp(CCLevelsConfig from, CCLevelsConfig to, float value)
	{
		// Clamping makes the result stay between the two endpoints. For example, a value of 1.5
		// returns `to` exactly, and -0.2 returns `from`. When inputMaxL goes from 255 to 200, a
		// value of 0.5 gives 227.5.
		value = Mathf.Clamp01(value);
		return new CCLevelsConfig
		{
			inputMinL = Mathf.Lerp(from.inputMinL, to.inputMinL, value),
			inputMaxL = Mathf.Lerp(from.inputMaxL, to.inputMaxL, value),
			inputGammaL = Mathf.Lerp(from.inputGammaL, to.inputGammaL, value),
			inputMinR = Mathf.Lerp(from.inputMinR, to.inputMinR, value),
			inputMaxR = Mathf.Lerp(from.inputMaxR, to.inputMaxR, value),
			inputGammaR = Mathf.Lerp(from.inputGammaR, to.inputGammaR, value),
			inputMinG = Mathf.Lerp(from.inputMinG, to.inputMinG, value),
			inputMaxG = Mathf.Lerp(from.inputMaxG, to.inputMaxG, value),
			inputGammaG = Mathf.Lerp(from.inputGammaG, to.inputGammaG, value),
			inputMinB = Mathf.Lerp(from.inputMinB, to.inputMinB, value),
			inputMaxB = Mathf.Lerp(from.inputMaxB, to.inputMaxB, value),
			inputGammaB = Mathf.Lerp(from.inputGammaB, to.inputGammaB, value),
			outputMinL = Mathf.Lerp(from.outputMinL, to.outputMinL, value),
			outputMaxL = Mathf.Lerp(from.outputMaxL, to.outputMaxL, value),
			outputMinR = Mathf.Lerp(from.outputMinR, to.outputMinR, value),
			outputMaxR = Mathf.Lerp(from.outputMaxR, to.outputMaxR, value),
			outputMinG = Mathf.Lerp(from.outputMinG, to.outputMinG, value),
			outputMaxG = Mathf.Lerp(from.outputMaxG, to.outputMaxG, value),
			outputMinB = Mathf.Lerp(from.outputMinB, to.outputMinB, value),
			outputMaxB = Mathf.Lerp(from.outputMaxB, to.outputMaxB, value)
		};
	}

	public void Apply(Levels effect)
	{
		// Packing order is x = min, y = max, z = gamma. Read unpacks in the same order, so Read
		// after Apply gives back the same fields.
		effect.InputL = new Vector3(this.inputMinL, this.inputMaxL, this.inputGammaL);
		effect.InputR = new Vector3(this.inputMinR, this.inputMaxR, this.inputGammaR);
		effect.InputG = new Vector3(this.inputMinG, this.inputMaxG, this.inputGammaG);
		effect.InputB = new Vector3(this.inputMinB, this.inputMaxB, this.inputGammaB);
		effect.OutputL = new Vector2(this.outputMinL, this.outputMaxL);
		effect.OutputR = new Vector2(this.outputMinR, this.outputMaxR);
		effect.OutputG = new Vector2(this.outputMinG, this.outputMaxG);
		effect.OutputB = new Vector2(this.outputMinB, this.outputMaxB);
	}

	/// <summary>
	/// This is the inverse of Apply, and it overwrites all twenty fields of this struct.
	/// </summary>
	public void Read(Levels effect)
	{
		this.inputMinL = effect.InputL.x;
		this.inputMaxL = effect.InputL.y;
		this.inputGammaL = effect.InputL.z;
		this.inputMinR = effect.InputR.x;
		this.inputMaxR = effect.InputR.y;
		this.inputGammaR = effect.InputR.z;
		this.inputMinG = effect.InputG.x;
		this.inputMaxG = effect.InputG.y;
		this.inputGammaG = effect.InputG.z;
		this.inputMinB = effect.InputB.x;
		this.inputMaxB = effect.InputB.y;
		this.inputGammaB = effect.InputB.z;
		this.outputMinL = effect.OutputL.x;
		this.outputMaxL = effect.OutputL.y;
		this.outputMinR = effect.OutputR.x;
		this.outputMaxR = effect.OutputR.y;
		this.outputMinG = effect.OutputG.x;
		this.outputMaxG = effect.OutputG.y;
		this.outputMinB = effect.OutputB.x;
		this.outputMaxB = effect.OutputB.y;
	}

	/// <summary>
	/// No ranges are enforced here, and min may exceed max. Only SetDefault and Lerp ever change
	/// these fields as a group.
	/// </summary>
	public float inputMinL;

	public float inputMaxL;

	public float inputGammaL;

	public float inputMinR;

	public float inputMaxR;

	public float inputGammaR;

	public float inputMinG;

	public float inputMaxG;

	public float inputGammaG;

	public float inputMinB;

	public float inputMaxB;

	public float inputGammaB;

	public float outputMinL;

	public float outputMaxL;

	public float outputMinR;

	public float outputMaxR;

	public float outputMinG;

	public float outputMaxG;

	public float outputMinB;

	public float outputMaxB;
}
