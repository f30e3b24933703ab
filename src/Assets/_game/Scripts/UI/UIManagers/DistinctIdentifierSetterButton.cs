/*
 * Button that applies its fixed Identifier through the construction browser window's
 * SetConstructionItemIdentifier when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class DistinctIdentifierSetterButton : MonoBehaviour
{
    public ConstructionAttachmentIdentifier Identifier;
    private Button _button;

    public void Awake()
    {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        Singleton<ConstructionBrowserWindow>.Instance.SetConstructionItemIdentifier(Identifier);
    }
}
