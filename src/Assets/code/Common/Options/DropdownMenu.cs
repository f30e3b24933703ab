/*
 * A simple dropdown. Start builds one button per entry of Options under MenuContainer; clicking
 * the closed control opens the list, and picking an entry stores its index in CurrentOption and
 * closes the list again. Other code reads and writes CurrentOption directly, and the label follows
 * it every frame.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DropdownMenu : MonoBehaviour, IPointerExitHandler, IPointerClickHandler
{
    public int CurrentOption;
    public Text CurrentOptionText;
    public string[] Options;
    public GameObject MenuContainer;
    public GameObject ClosedButton;
    public GameObject DropdownButtonPrefab;

    private void Start()
    {
        for (int i = 0; i < this.Options.Length; i++)
        {
            string text = this.Options[i];
            GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.DropdownButtonPrefab);
            gameObject.transform.SetParent(this.MenuContainer.transform);
            Text componentInChildren = gameObject.GetComponentInChildren<Text>();
            componentInChildren.text = text;
            Button component = gameObject.GetComponent<Button>();
            // Copies i on each iteration so that every button's handler keeps its own index.
            int index = i;
            component.onClick.AddListener(delegate ()
            {
                this.DoClick(index);
            });
        }
        this.MenuContainer.SetActive(false);
    }

    private void Update()
    {
        // CurrentOption must stay within the bounds of Options, because the label is read from it
        // every frame.
        this.CurrentOptionText.text = this.Options[this.CurrentOption];
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        this.MenuContainer.SetActive(true);
        this.ClosedButton.SetActive(false);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    public void DoClick(int option)
    {
        this.CurrentOption = option;
        this.MenuContainer.SetActive(false);
        this.ClosedButton.SetActive(true);
    }
}
