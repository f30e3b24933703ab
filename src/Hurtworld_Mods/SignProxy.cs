/*
 * Shows a sign on the client. The label arrives through the UpdateSignProxy RPC, and edits are
 * sent to the server instead of being applied locally.
 */
using Assets.Scripts.Core;
using uLink;
using UnityEngine.UI;
using UnityEngine;

public class SignProxy : HurtMonoBehavior
{
    private Text _text;
    public string Label;
    public GameObject LabelContainer;

    public void Awake()
    {
        _text = LabelContainer.GetComponentInChildren<Text>();
    }

    public void OnNetInstantiate()
    {
        // The container stays hidden until a non-empty label arrives.
        LabelContainer.SetActive(false);
        Label = string.Empty;
    }

    [uLink.RPC]
    private void UpdateSignProxy(string value, uLink.NetworkMessageInfo info)
    {
        Label = value;
        LabelContainer.SetActive(!string.IsNullOrEmpty(Label));
        if (_text)
        {
            _text.text = Label;
        }
    }

    public void UpdateSign(string newLabel)
    {
        // Label changes here only once the server accepts and rebroadcasts.
        RPC("UpdateSignServer", uLink.RPCMode.Server, newLabel);
    }
}
