/*
 * Every frame, shows this element fully when the changelog window reports an unseen update, and
 * makes it invisible otherwise.
 */
using UI;
using UnityEngine;

public class ChangelogMenuButton : MonoBehaviour
{
    private CanvasRenderer _canvasRenderer;
    
    public void Awake()
    {
        this._canvasRenderer = this.GetComponent<CanvasRenderer>();
    }

    public void Update()
    {
        this._canvasRenderer.SetAlpha(Singleton<ChangeLogWindow>.Instance.NeedsCheck() ? 1 : 0);
    }
}
