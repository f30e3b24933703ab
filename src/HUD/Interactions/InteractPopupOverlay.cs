/*
 * Singleton overlay that shows the prompt for an interaction. OpenOverlay fills it from an
 * InteractionDisplayData in one of two modes chosen by OldInteractionText: either a localized,
 * upper-cased text line built from the Use key and the verb or item, or an icon with an optional
 * circular wipe for hold-to-use. Update drives the wipe from the stored data's hold times.
 * CloseOverlay only hides the root and leaves Data set.
 */
using UnityEngine;
using UnityEngine.UI;

public class InteractPopupOverlay : Singleton<InteractPopupOverlay>
{
    public GameObject Root;
    public Image BackgroundImage;
    public Image CircleWipe;
    public Image CircleWipeBackground;
    public Image Icon;
    public Text InteractText;

    public InteractionDisplayData Data;
    
    /// <summary>
    /// The icon tint as authored, captured in Start so that verb icons can return to it after an
    /// item icon has forced white.
    /// </summary>
    private Color _interactionVerbColor;

    public bool OldInteractionText = true;

    public void Start()
    {
        InteractText.gameObject.SetActive(false);
        Root.SetActive(false);
        _interactionVerbColor = Icon.color;
    }

    public void OpenOverlay(InteractionDisplayData data)
    {
        // Text and graphic elements are toggled as opposite sets, so only one mode is visible at a
        // time.
        InteractText.gameObject.SetActive(OldInteractionText);
        
        CircleWipe.gameObject.SetActive(!OldInteractionText);
        CircleWipeBackground.gameObject.SetActive(!OldInteractionText);
        Icon.gameObject.SetActive(!OldInteractionText);
        BackgroundImage.gameObject.SetActive(!OldInteractionText);

        Data = data;

        if (OldInteractionText)
        {
            string translatedString;

            // Localized name of the key currently mapped to Use; it fills the first format
            // argument in both text branches.
            string translatedUseKey = LocalizationUtilities.TryTranslation($"UI/InputElements/{OptionsManager.Instance.ControlMappingQuery.GetMapping("Use")}");
            
            if (data.InteractionVerb != EInteractionVerb.ItemIconDefer)
            {
                if (Data.HoldToUse)
                {
                    translatedString = LocalizationUtilities.TryTranslation("InteractionPopup/Hold To Use Format");
                }
                else
                {
                    translatedString = LocalizationUtilities.TryTranslation("InteractionPopup/Press To Use Format");
                }

                string translatedAction = LocalizationUtilities.TryTranslation($"InteractionPopup/InteractionVerbs/{data.InteractionVerb}");

                // The format string receives the key as {0} and the localized verb as {1}, and the
                // result is upper-cased.
                InteractText.text = string.Format(translatedString, translatedUseKey, translatedAction).ToUpper();
            }
            else
            {
                translatedString = LocalizationUtilities.TryTranslation("InteractionPopup/Press to Pickup Format");

                int stackSize = data.ItemStackSize;
                string itemName = LocalizationUtilities.TryTranslation(GlobalItemManager.Instance.GetItem((int)data.ItemIcon).GetNameKey());
                string formatted = string.Format(translatedString, translatedUseKey, itemName);
                // A stack count is appended only for stacks above one; e.g. a stack of 5 adds "
                // (5)" after the formatted prompt.
                if (stackSize > 1)
                {
                    formatted = string.Format("{0} ({1})", formatted, stackSize);
                }
                InteractText.text = formatted.ToUpper();
            }

            // A blocked reason replaces whatever prompt was built above.
            if (Data.BlockedReason != EInteractionBlockedReason.NotBlocked)
            {
                InteractText.text = LocalizationUtilities.TryTranslation($"InteractionPopup/BlockedReasons/{Data.BlockedReason}");
            }
        }
        else
        {
            // The wipe and its background are shown only for hold-to-use interactions.
            CircleWipe.gameObject.SetActive(data.HoldToUse);
            CircleWipeBackground.gameObject.SetActive(data.HoldToUse);

            if (data.InteractionVerb == EInteractionVerb.ItemIconDefer)
            {
                Icon.sprite = SpriteResourceLoader.GetSprite(GlobalItemManager.Instance.GetItem((int) data.ItemIcon).GetIconName(), false);
                Icon.color = Color.white;
            }
            else
            {
                Icon.sprite = SpriteResourceLoader.GetSprite(Data.InteractionVerb.ToString(), false);
                Icon.color = _interactionVerbColor;
            }
        }

        Root.SetActive(true);
    }

    public void CloseOverlay()
    {
        Root.SetActive(false);
    }

    public void Update()
    {
        if (Data == null || !Data.HoldToUse)
        {
            return;
        }
        // A positive HoldStartTime marks a hold in progress. The fill is the elapsed fraction of
        // HoldStartTime..HoldEndTime, clamped to 0–1 by InverseLerp; e.g. start 10, end 12 and now
        // 11 give 0.5.
        if (Data.HoldStartTime > 0)
        {
            CircleWipe.gameObject.SetActive(true);

            float time = Time.time;
            CircleWipe.fillAmount = Data.HoldStartTime > 0 ? Mathf.InverseLerp(Data.HoldStartTime, Data.HoldEndTime, time) : 0;
        }
        else
        {
            CircleWipe.gameObject.SetActive(false);
        }
    }
}
