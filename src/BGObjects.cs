/*
 * Keeps a static instance that orders background renderers and shows a smoke overlay whose frame
 * depends on the player's level. Sort gives render queues 0, 1, 2 and so on in array order, and
 * sets the smoke to 7000 so it draws after all of them. resetSmoke counts the terrain level
 * thresholds the player has reached. It hides the smoke once every threshold is passed and
 * otherwise shows frame count plus one.
 */
using UnityEngine;

public class BGObjects : MonoBehaviour
{
    public static BGObjects instance;
    public GameObject[] GameObjects;
    public GameObject Smoke;

    private void Awake()
    {
        BGObjects.instance = this;
    }

    private void Start()
    {
        this.Sort();
        BGObjects.resetSmoke();
    }

    private void Sort()
    {
        // Array order sets draw order: the first object gets queue 0 and renders first.
        int renderQueue = 0;
        foreach (GameObject gameObject in this.GameObjects)
        {
            gameObject.GetComponent<Renderer>().material.renderQueue = renderQueue;
            ++renderQueue;
        }
        if (this.Smoke)
            this.Smoke.GetComponent<Renderer>().sharedMaterial.renderQueue = 7000;
        if (!Player.instance)
            return;
        BGObjects.resetSmoke();
    }

    public static void resetSmoke()
    {
        if (BGObjects.instance == null)
            return;
        int index = 0;
        // Example: with terrLevels {5, 10}, level 7 stops at index 1 and shows smoke frame 2,
        // while level 10 reaches index 2 and hides the smoke.
        while (index < TheMap.terrLevels.Length && TheMap.terrLevels[index] <= Player.instance.level)
            ++index;
        if (index >= TheMap.terrLevels.Length)
        {
            BGObjects.instance.Smoke.SetActive(false);
        }
        else
        {
            if (BGObjects.instance.Smoke == null)
                return;
            if (!BGObjects.instance.Smoke.activeSelf)
                BGObjects.instance.Smoke.SetActive(true);
            StaticMovieClipBehaviour smokeClip = BGObjects.instance.Smoke.GetComponent<StaticMovieClipBehaviour>();
            smokeClip.gotoAndStopFrame = index + 1;
            // Awake is called again after gotoAndStopFrame is set.
            smokeClip.Awake();
        }
    }
}
