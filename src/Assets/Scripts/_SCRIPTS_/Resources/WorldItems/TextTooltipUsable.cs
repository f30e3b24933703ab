/*
 * A usable that only supplies tooltip text. It reports no interface, and its use calls do nothing.
 * Start saves the highlight target's original material as DefaultMaterial.
 */
using UnityEngine;

public class TextTooltipUsable : BaseUsableDevice, IUsable {
	public string ToolTipText;
	public Material HighlightMaterial;
	public MeshRenderer ObjectToHighlight;
	public Material DefaultMaterial;

	public void Start() {
		DefaultMaterial = ObjectToHighlight.sharedMaterial;
	}

	public string GetDisplayText() {
		return ToolTipText;
	}

	public bool HasInterface() {
		return false;
	}

	public void StartUse(WorldItemInteractServer usedBy) {
	}

	public void EndUse(WorldItemInteractServer usedBy) {
	}
}
