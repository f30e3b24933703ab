/*
 * Shows one collapsible changelog block: a header, an optional patch note, and one pooled Text per
 * change line. SetData fills in the header and note, reuses or creates line Texts under Container,
 * hides extra Texts, and then collapses the block. The expand button toggles between Expand and
 * Collapse, and Update swaps the button icon to match.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class ChangelogPatchEntry : MonoBehaviour
{
    public Text HeaderText;
    public Text PatchnoteText;
    public Button ExpandButton;
    public Image ButtonIcon;
    public RectTransform Container;
    public RectTransform BottomSpacer;
    public GameObject EntryPrefab;

    public Sprite ExpandedSprite;
    public Sprite CollapsedSprite;

    /// <summary>
    /// Pool of line Texts, where index i shows ChangeNotes[i]. The pool grows but never shrinks.
    /// </summary>
    private List<Text> _texts;

    public ChangeLog Log;

    private bool _isExpanded;

    public void Awake()
    {
        this._texts = new List<Text>();
        this.ExpandButton.onClick.AddListener(this.OnClick);

        var canvasComponent = this.GetComponent<Canvas>();
        // The main camera is assigned only when this object has a Canvas with no camera set.
        if (canvasComponent != null && canvasComponent.worldCamera == null)
            canvasComponent.worldCamera = Camera.main;
    }

    public void Update()
    {
        // Shows ExpandedSprite while collapsed and CollapsedSprite while expanded.
        this.ButtonIcon.sprite = !this._isExpanded ? this.ExpandedSprite : this.CollapsedSprite;
    }

    private void OnClick()
    {
        if (this._isExpanded)
        {
            this.Collapse();
        }
        else
        {
            this.Expand();
        }
    }

    public void Collapse()
    {
        this._isExpanded = false;
        this.BottomSpacer.gameObject.SetActive(false);
        this.PatchnoteText.gameObject.SetActive(false);

        for (int i = 0; i < this._texts.Count; i++)
        {
            this._texts[i].gameObject.SetActive(false);
        }
    }

    public void Expand()
    {
        this._isExpanded = true;
        this.BottomSpacer.gameObject.SetActive(true);
        // The patch note is shown only when its text is not empty.
        this.PatchnoteText.gameObject.SetActive(!string.IsNullOrEmpty(this.PatchnoteText.text));

        for (int i = 0; i < this._texts.Count; i++)
        {
            this._texts[i].gameObject.SetActive(true);
        }

        // Moves the spacer to the end of its siblings.
        this.BottomSpacer.SetAsLastSibling();
    }

    public void SetData(UI.ChangeLog log)
    {
        this.Log = log;
        this.HeaderText.text = log.Header;
        this.PatchnoteText.text = log.PatchNote;

        for (int i = 0; i < this.Log.ChangeNotes.Count; i++)
        {
            var line = this.Log.ChangeNotes[i];

            if (this._texts.Count <= i)
            {
                var newText = Instantiate(this.EntryPrefab);
                newText.transform.SetParent(this.Container);
                this._texts.Add(newText.GetComponent<Text>());
            }

            var text = this._texts[i];
            text.gameObject.SetActive(true);
            // Each change is prefixed with a bullet, so "Fixed crash" becomes "• Fixed crash".
            text.text = string.Format("• {0}", line);
        }

        for (int i = this.Log.ChangeNotes.Count; i < this._texts.Count; i++)
        {
            this._texts[i].gameObject.SetActive(false);
        }

        // Every entry is collapsed after SetData; ChangeLogWindow expands only the first one.
        this.Collapse();
    }
}
