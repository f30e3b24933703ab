/*
 * Binds the DropdownMenu to an integer setting whose choices are Unity's quality level names. The
 * menu raises no event, so Update compares the menu index with the config each frame and writes
 * any change back.
 */
using UnityEngine;

public class OptionsDropdown : OptionsComponent
{

    public DropdownMenu Menu;

    protected override void Init()
    {
        Menu.Options = QualitySettings.names;  
    }
        
    public override void UpdateValueFromConfig()
    {
        int quality = (int)GetVar();

        Menu.CurrentOption = quality;
        
    }

    void Update()
    {
        if (Menu.CurrentOption != (int)GetVar())
        {
            SetVar(Menu.CurrentOption);
        }
    }


}
