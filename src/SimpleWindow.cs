/*
 * Base class for singleton UI windows, plus a static registry of them. On Awake each window
 * registers under its WindowName, moves into a sidebar or floating container according to
 * PlacementType, runs Initialise, and then opens or hides according to IsOpen. A window hides
 * either through CanvasGroup alpha (CanvasAlpha) or by deactivating its GameObject.
 * SimpleWindowManager looks windows up by name. On reset it drops entries flagged DestroyOnReset
 * or whose window is gone, and destroys the objects that still exist.
 */
using UnityEngine;

public abstract class SimpleWindow<T> : Singleton<T>, ISimpleWindow where T : SimpleWindow<T>
{
    public abstract string WindowName { get; }

    public bool DestroyOnReset;
    public SimpleWindowPlacementType PlacementType;

    public bool IsOpen;
    public bool CanvasAlpha;

    private CanvasGroup _canvasGroup;
    protected RectTransform RectTransform;

    public override void Awake()
    {
        base.Awake();

        RectTransform = GetComponent<RectTransform>();

        // Registration uses Dictionary.Add, so a second window with the same name throws.
        // WindowName must therefore be usable here, before Initialise runs.
        SimpleWindowManager.RegisterWindow(WindowName, this, DestroyOnReset);

        // Any other placement leaves the parent unchanged. For the three listed cases, zeroing
        // anchoredPosition puts the window at its container's anchor.
        switch (PlacementType)
        {
            case SimpleWindowPlacementType.SidebarLeft:
                RectTransform.SetParent(Singleton<UIReferenceTracker>.Instance.LeftColumnContainer);
                RectTransform.anchoredPosition = Vector3.zero;
                break;
            case SimpleWindowPlacementType.SidebarRight:
                RectTransform.SetParent(Singleton<UIReferenceTracker>.Instance.RightColumnContainer);
                RectTransform.anchoredPosition = Vector3.zero;
                break;
            case SimpleWindowPlacementType.Floating:
                RectTransform.SetParent(Singleton<UIReferenceTracker>.Instance.FloatingWindowContainer);
                RectTransform.anchoredPosition = Vector3.zero;
                break;
        }

        // Initialise runs after placement and before the open-or-hide decision.
        Initialise();

        _canvasGroup = gameObject.GetComponent<CanvasGroup>();

        // In CanvasAlpha mode a missing CanvasGroup is added. Otherwise _canvasGroup can be null,
        // and only the SetActive path is used.
        if (CanvasAlpha && !_canvasGroup)
        {
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }

        if (IsOpen)
        {
            Open();
        }
        else
        {
            if (CanvasAlpha)
            {
                // Alpha 0 hides the window while its GameObject stays active.
                _canvasGroup.alpha = 0;
            }
            else
            {
                gameObject.SetActive(false);

                // A Canvas with no worldCamera is given the main camera, but only on this hidden,
                // non-alpha path.
                var canvas = GetComponent<Canvas>();

                if (canvas != null)
                {
                    if (canvas.worldCamera == null)
                    {
                        canvas.worldCamera = Camera.main;
                    }
                }
            }
        }
    }

    protected virtual void Initialise()
    {
    }

    public void Open()
    {
        if (CanvasAlpha)
        {
            _canvasGroup.alpha = 1;
        }
        else
        {
            gameObject.SetActive(true);
        }

        IsOpen = true;
        // OnOpen runs after the window is visible and IsOpen is set.
        OnOpen();
    }
    
    public GameObject GetGameObject()
    {
        return gameObject;
    }

    protected virtual void OnOpen()
    {
    }

    public void Close()
    {
        // OnClose runs before hiding, while IsOpen is still true and the window is still shown.
        OnClose();
        IsOpen = false;

        if (CanvasAlpha)
        {
            _canvasGroup.alpha = 0;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    protected virtual void OnClose()
    {
    }
}

public static class SimpleWindowManager
{
    private struct SimpleWindowData
    {
        public bool DestroyOnReset;
        public ISimpleWindow Window;

        public SimpleWindowData(ISimpleWindow window, bool destroyOnReset)
        {
            Window = window;
            DestroyOnReset = destroyOnReset;
        }
    }

    private static readonly System.Collections.Generic.Dictionary<string, SimpleWindowData> _simpleWindows = new System.Collections.Generic.Dictionary<string, SimpleWindowData>();

    public static ISimpleWindow GetWindow(string windowName)
    {
        SimpleWindowData window;

        if (!_simpleWindows.TryGetValue(windowName, out window))
        {
            // An unknown name logs an error and returns null, because the default struct holds no
            // Window.
            Debug.LogError($"Failed to find window {windowName}!");
        }

        return window.Window;
    }

    public static void RegisterWindow(string name, ISimpleWindow window, bool destroyOnReset)
    {
        _simpleWindows.Add(name, new SimpleWindowData(window, destroyOnReset));
    }
    
    public static void OnReset()
    {
        // Keys are collected first and removed afterwards, because the dictionary cannot change
        // while it is being enumerated.
        var enumerator = _simpleWindows.GetEnumerator();

        var willDestroy = new System.Collections.Generic.List<string>();

        while (enumerator.MoveNext())
        {
            if (enumerator.Current.Value.Window != null)
            {
                // Equals(null) also catches Unity objects that were destroyed but are still
                // referenced. Those entries, and entries flagged DestroyOnReset, are removed.
                if (!enumerator.Current.Value.Window.Equals(null))
                {
                    if (!enumerator.Current.Value.DestroyOnReset)
                        continue;
                }
            }
            
            willDestroy.Add(enumerator.Current.Key);
        }
        
        for (int i = 0; i < willDestroy.Count; i++)
        {
            var key = willDestroy[i];
            
            var window = _simpleWindows[key];
            _simpleWindows.Remove(key);
            
            // Entries whose window is already gone are only dropped from the registry.
            if (window.Window == null || window.Window.Equals(null))
            {
                continue;
            }
            
            Object.Destroy(window.Window.GetGameObject());
        }
    }
}
