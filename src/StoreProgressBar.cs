/*
 * Moves an arrow along the local x axis between min and max to show how full storage is.
 */
using UnityEngine;

public class StoreProgressBar : MonoBehaviour
{
    public GameObject Arrow;

    public float min;
    public float max;
    private float mProgress;
    private float progressWidth;

    private void Awake()
    {
        // The width is taken once in Awake, so later changes to min or max do not move the arrow's
        // range.
        this.progressWidth = max - min;
    }

    public void calcProgress()
    {
        this.progress = (float)PlayerItems.TotalCount / EntityStorage.capacity;
    }

    public float progress
    {
        set
        {
            // The value is clamped to 0..1. With min -100, max 100 and progress 0.25, x becomes
            // 0.25 × 200 − 100 = −50.
            mProgress = value > 1f ? 1f : value < 0f ? 0f : value;
            Arrow.transform.localPosition = new Vector3(mProgress * this.progressWidth + this.min, Arrow.transform.localPosition.y, 0f);
        }
        get
        {
            return mProgress;
        }
    }

    public void calcProgress(float currentCount, float currentMax)
    {
        // A max of zero or less shows an empty bar.
        progress = currentMax > 0f ? currentCount / currentMax : 0f;
    }

}
