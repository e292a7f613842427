/*
 * Runs a short fireworks display inside a window: OnOpen starts a coroutine that places
 * particle-system fireworks at random local positions one after another, plays a sound, waits
 * three seconds, hides them one per frame and closes the window. The instances are kept in a list,
 * so later shows only reposition and reactivate the same objects. Open first stops any running
 * show, hides the fireworks and closes before reopening, and Init can change the particle start
 * delay used by the next show.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Firework : WindowBase {
    public Transform [] fireworkPrefab;
    [SerializeField] int fireworkCount;
    [SerializeField] float timeDelay = 0.2f;
    /// <summary>
    /// Copied into each firework's particle startDelay by SetStartDelay every time that firework is
    /// shown.
    /// </summary>
    float startDelay = 1.5f;
    List<GameObject> fireworks = new List<GameObject>();
    Vector2 fireworkTransform;
    Coroutine showRoutine;

    public override void OnOpen () {
        showRoutine = StartCoroutine (FireworkShow ());
        base.OnOpen();
    }

    public override bool Open () {
        ForceStop ();
        return base.Open();
    }

    void ForceStop () {
        if (showRoutine != null) {
            StopCoroutine (showRoutine);
            showRoutine = null;
        }
        foreach (var firework in fireworks) {
            firework.SetActive (false);
        }
        Close(false);
    }

    public void Init (float _startDelay = 1.5f) {
        startDelay = _startDelay;
    }

    void SetStartDelay (Transform firework) {
        ParticleSystem fw = firework.GetComponent<ParticleSystem> ();
        fw.startDelay = startDelay;
    }

    Vector2 NewFireworkTransform () {
        // Integer overload of Random.Range, so the upper bound is excluded: x falls in -450..449
        // and y in -250..249 local units around the window.
        fireworkTransform.x = Random.Range (-450, 450);
        fireworkTransform.y = Random.Range (-250, 250);

        return fireworkTransform;
    }

    public IEnumerator FireworkShow () {
        var sec = new WaitForSeconds (timeDelay);
        // New instances are created only while the list holds fewer than fireworkCount objects;
        // otherwise the existing ones are reused in list order.
        if (fireworks.Count < fireworkCount)
        {
            for (int i = 0; i < fireworkCount; i++)
            {
                Transform newItemObjectTransform = Instantiate (fireworkPrefab[Random.Range(0, fireworkPrefab.Length)]);
                newItemObjectTransform.SetParent (transform);
                newItemObjectTransform.localScale = Vector3.one;
                newItemObjectTransform.localPosition = NewFireworkTransform ();
                newItemObjectTransform.gameObject.SetActive (true);
                SetStartDelay (newItemObjectTransform);
                fireworks.Add (newItemObjectTransform.gameObject);
                // Each firework appears timeDelay seconds after the previous one, and the single
                // WaitForSeconds made above is reused for every step.
                yield return sec;
            }
        }
        else
        {
            foreach (var firework in fireworks)
            {
                firework.transform.localPosition = NewFireworkTransform ();
                firework.SetActive (true);
                SetStartDelay (firework.transform);
                yield return sec;
            }
        }
        SoundControl.instance.PlaySound ("firework");
        yield return new WaitForSeconds (3f);
        foreach (var firework in fireworks)
        {
            firework.SetActive (false);
            yield return null;
        }
        Close (false);
    }
}
