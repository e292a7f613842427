/*
 * A single dimmed or transparent backdrop placed directly behind whichever window is shown;
 * tapping it closes all open windows when training allows. The static Show, ShowTransparent and
 * Close find the instance lazily among UIManager's children, including inactive ones, so they work
 * before its Awake has run. Showing disables Control and closing re-enables it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class WindowBackground : MonoBehaviour, IPointerDownHandler
{
    private Image backImage;
    /// <summary>
    /// Black at 0.4 alpha gives the dimmed look; the transparent colour is used for non-dimming
    /// backdrops.
    /// </summary>
    private static Color shadow = new Color(0, 0, 0, 0.4f);
    private static Color transparent = new Color(0, 0, 0, 0);

    public static WindowBackground Instance { get; private set; }

    void Awake()
    {
        // Only the first instance to wake claims the role and its Image.
        if (Instance == null)
        {
            Instance = this;
            backImage = GetComponent<Image>();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // During training the backdrop closes windows only once UI_CLOSE is enabled.
        if (Traning.IsEnabled(EnableAction.UI_CLOSE))
        {
            if (UIManager.Instance.AnyWindowsOpened())
            {
                // Set before closing, so the same tap is marked as a GUI click.
                Control.GUIClick = true;
                UIManager.Instance.CloseAllWindows(false);
                Close();
            }
        }
    }

    public void Show(RectTransform windowTransform, bool black)
    {
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }
        backImage.enabled = true;
        backImage.color = black ? shadow : transparent;
        Control.Disable();

        // Moves under the window's parent, after it and then into its place, so it draws just
        // behind the window; e.g. a window at index 3 puts the backdrop at 3 and the window at 4.
        Instance.transform.SetParent(windowTransform.parent);
        Instance.transform.SetAsLastSibling();
        Instance.transform.SetSiblingIndex(windowTransform.GetSiblingIndex());
    }

    public static void Show(bool show, WindowBase window)
    {
        if (!show)
        {
            Close();
            return;
        }
        // If no backdrop exists under UIManager, the call does nothing.
        if (Instance == null)
        {
            WindowBackground[] backgrounds = UIManager.Instance.gameObject.GetComponentsInChildren<WindowBackground>(true);
            if (backgrounds != null && backgrounds.Length > 0)
            {
                Instance = backgrounds[0];
                Instance.backImage = Instance.gameObject.GetComponent<Image>();
            }
            else
            {
                return;
            }
        }
        RectTransform rectTransform = window.transform as RectTransform;
        Instance.Show(rectTransform, true);
    }

    public static void ShowTransparent(WindowBase window)
    {
        if (Instance == null)
        {
            WindowBackground[] backgrounds = UIManager.Instance.gameObject.GetComponentsInChildren<WindowBackground>(true);
            if (backgrounds != null && backgrounds.Length > 0)
            {
                Instance = backgrounds[0];
                Instance.backImage = Instance.gameObject.GetComponent<Image>();
            }
            else
            {
                return;
            }
        }
        // While training is active, transparent backdrops are skipped entirely.
        if (Traning.Active)
        {
            return;
        }
        RectTransform rectTransform = window.transform as RectTransform;
        Instance.Show(rectTransform, false);
    }

    public static void Close()
    {
        if (Instance == null)
        {
            WindowBackground[] backgrounds = UIManager.Instance.gameObject.GetComponentsInChildren<WindowBackground>(true);

            if (backgrounds != null && backgrounds.Length > 0)
            {
                Instance = backgrounds[0];
                Instance.backImage = Instance.gameObject.GetComponent<Image>();
            }
            else
            {
                return;
            }
        }

        Control.Enable();
        // Hides only the image; the object stays active and keeps its last position.
        Instance.backImage.enabled = false;
        Instance.backImage.color = transparent;
    }
}
