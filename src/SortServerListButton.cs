/*
 * A column header that sorts the server browser. A click turns off every other header, advances
 * its own direction, and asks ServerManager to sort with a UI refresh. Each frame it re-translates
 * its label, dims itself when off, and appends an arrow showing the direction.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SortServerListButton : MonoBehaviour, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler,
    IPointerClickHandler
{
    private List<SortServerListButton> _otherServerListButtons;
    public ServerSortType SortType;
    public ServerSortState ServerSortState;
    public ServerBrowserWindow ServerBrowserWindow;

    private CanvasRenderer _canvasRenderer;
    public Color HoverColor;
    public Color DefaultColor;
    public Color ClickColor;
    public string Label;
    private Text _text;

    private void Awake()
    {
        _text = GetComponentInChildren<Text>();
        _canvasRenderer = GetComponent<CanvasRenderer>();

        // The other headers are found once in Awake, so headers created later are not switched off
        // by this one's clicks.
        _otherServerListButtons = new List<SortServerListButton>(FindObjectsOfType<SortServerListButton>());
        _otherServerListButtons.Remove(this);
    }

    public void SetServerSortState(ServerSortState value)
    {
        ServerSortState = value;
    }

    private void Update()
    {
        // The label is rebuilt from its translation every frame, so the arrow and the text always
        // match the current state.
        var stringBuilder = new StringBuilder(LocalizationUtilities.TryTranslation(Label));

        if (ServerSortState == ServerSortState.Off)
        {
            _canvasRenderer.SetAlpha(0.3f);
        }
        else
        {
            _canvasRenderer.SetAlpha(1);
            switch (ServerSortState)
            {
                case ServerSortState.Ascending:
                    stringBuilder.Append("   ▲");
                    break;
                case ServerSortState.Descending:
                    stringBuilder.Append("   ▼");
                    break;
            }
        }

        _text.text = stringBuilder.ToString();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        for (int i = 0; i < _otherServerListButtons.Count; i++)
        {
            _otherServerListButtons[i].SetServerSortState(ServerSortState.Off);
        }

        // Steps by enum value: states below Descending go up by one, and Descending wraps to
        // Ascending, so repeated clicks alternate the two directions.
        if (ServerSortState < ServerSortState.Descending)
        {
            ServerSortState += 1;
        }
        else
        {
            ServerSortState = ServerSortState.Ascending;
        }

        // Passes refresh as true so the browser redraws after the sort.
        Singleton<ServerManager>.Instance.SortServerList(SortType, ServerSortState, true);
    }

    public void OnPointerEnter(PointerEventData eventData) { }

    public void OnPointerExit(PointerEventData eventData) { }
}
