/*
 * Shows a rotate bar whose arrow images light up one by one as progress rises. SetCoord places the
 * bar at a screen point on the UI canvas. Disabling hides every arrow and the rotate button, so
 * each new drag starts clear.
 */
using UnityEngine.UI;
using UnityEngine;



public class DragRotateBar : MonoBehaviour {

    public static DragRotateBar instance;
    public Image[] Arrows;
    public Button RotateButton;

    private int maxIndex;

	protected RectTransform myCanvasTransform;
    protected Camera worldCamera;
    protected Vector2 pos;

    /// <summary>
    /// Starts true so the Enabled(false) call in Awake really deactivates the bar.
    /// </summary>
    private bool mEnabled = true;

    public bool isEnabled
    {
        get
        {
            return mEnabled;
        }
        }


    private void Awake()
    {
        instance = this;
        maxIndex = Arrows.Length;
        Enabled(false);
    }

    public float progress
    {
        set
        {
            // Maps a value from 0 to 1 onto an arrow index. With four arrows, 0.5 gives index 2,
            // and 1.0 gives 4, which is clamped to 3. Arrows are only switched on here; HideArrows
            // switches them off.
            int index = (int)(value * maxIndex);
            if (index >= Arrows.Length)
                index = Arrows.Length - 1;
            if (!Arrows[index].enabled)
                Arrows[index].enabled = true;
        }
    }

    public void Enabled(bool flag)
    {
        if (flag != mEnabled)
        {
            mEnabled = flag;
            if (mEnabled)
            {
                gameObject.SetActive(true);
            }
            else
            {
                HideArrows();
                RotateButton.gameObject.SetActive(false);
                gameObject.SetActive(false);
            }
        }
    }


    public void HideArrows()
    {
        foreach (Image image in Arrows)
            image.enabled = false;
    }

    public void SetCoord( Vector2 position)
    {
        var canvas = UIManager.Instance.canvas;
        myCanvasTransform = canvas.transform as RectTransform;
        worldCamera = canvas.worldCamera;
        
        // Turns the screen point into the canvas's local space using the canvas camera, then back
        // into a world position, so placement works with any canvas render mode.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            myCanvasTransform, position, worldCamera, out pos);
        transform.position = myCanvasTransform.TransformPoint(pos);
    }
}
