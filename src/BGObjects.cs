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
        int num = 0;
        foreach (GameObject gameObject in this.GameObjects)
        {
            gameObject.GetComponent<Renderer>().material.renderQueue = num;
            ++num;
        }
        GameObject smoke = this.Smoke;
        if ((bool) smoke)
            smoke.GetComponent<Renderer>().sharedMaterial.renderQueue = 7000;
        if (!(bool) Player.instance)
            return;
        BGObjects.resetSmoke();
    }

    public static void resetSmoke()
    {
        if ((Object) BGObjects.instance == (Object) null)
            return;
        int index = 0;
        while (index < TheMap.terrLevels.Length && TheMap.terrLevels[index] <= Player.instance.level)
            ++index;
        if (index >= TheMap.terrLevels.Length)
        {
            BGObjects.instance.Smoke.SetActive(false);
        }
        else
        {
            if (!((Object) BGObjects.instance.Smoke != (Object) null))
                return;
            if (!BGObjects.instance.Smoke.activeSelf)
                BGObjects.instance.Smoke.SetActive(true);
            StaticMovieClipBehaviour component = BGObjects.instance.Smoke.GetComponent<StaticMovieClipBehaviour>();
            component.gotoAndStopFrame = index + 1;
            component.Awake();
        }
    }
}
