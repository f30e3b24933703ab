/*
 * Shows a player's name above a networked object and fades it with the camera's distance. Names
 * come from the UpdateName RPC and are replaced with "PLAYER" when empty or when they contain a
 * character from a static list. The display is refreshed on each slow update, on Enable and
 * Disable, and whenever a name arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DisplayProxyName : SlowUpdater
{
    private Transform _cameraTransform;
    public Text DisplayText;
    public string Name;
    public float DistanceToDisplay = 30f;
    public float DistanceToFade = 20f;
    public bool Enabled = true;
    public GameObject CanvasContainter;
    /// <summary>
    /// Static, so the list is built once and shared by every instance.
    /// </summary>
    private static List<char> _illegalCharacters;

    public void Awake()
    {
        _cameraTransform = Camera.main.transform;
        if (_illegalCharacters == null)
        {
            BuildIllegalCharacterList();
        }
    }

    private void BuildIllegalCharacterList()
    {
        _illegalCharacters = new List<char>();

        _illegalCharacters.Add('⠀');
    }

    public override void OnNetInstantiate()
    {
        Name = string.Empty;
        base.OnNetInstantiate();
    }

    public override float SlowUpdate(float tickSizes)
    {
        ShowFloatingText();
        // The text is refreshed here, and 5f is returned to the SlowUpdater base.
        return 5f;
    }

    private void ShowFloatingText()
    {
        if (Enabled)
        {
            DisplayText.enabled = true;
            DisplayText.text = Name;
            float dist = Vector3.Distance(transform.position, _cameraTransform.position);
            // Alpha falls linearly beyond DistanceToFade. With the default values and a distance
            // of 25, alpha = 1 - (25 - 20) / 30 = 0.833, and beyond 30 the container is hidden.
            var alpha = 1f - Mathf.Clamp((dist - DistanceToFade) / DistanceToDisplay, 0, 1);
            CanvasContainter.SetActive(dist <= DistanceToDisplay);
            DisplayText.color = DisplayText.color.WithAlpha(alpha);
        }
        else
        {
            DisplayText.enabled = false;
        }
    }

    [uLink.RPC]
    public void UpdateName(string playerName)
    {
        // Servers ignore the name.
        if (uLink.Network.isServer)
        {
            return;
        }
        if (!IsNameValid(playerName))
        {
            playerName = "PLAYER";
        }
        Name = playerName;
        ShowFloatingText();
    }

    private bool IsNameValid(string nameToTest)
    {
        if (string.IsNullOrEmpty(nameToTest))
        {
            return false;
        }
        // Rejects the name if any of its characters equals any entry in _illegalCharacters.
        for(int i = 0; i< nameToTest.Length; i++)
        {
            for(int j=0; j< _illegalCharacters.Count; j++)
            {
                if(nameToTest[i] == _illegalCharacters[j])
                {
                    return false;
                }
            }
        }
        return true;
    }

    public void Disable()
    {
        Enabled = false;
        ShowFloatingText();
    }

    public void Enable()
    {
        Enabled = true;
        ShowFloatingText();
    }
}
