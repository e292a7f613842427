/*
 * Puts this object back under a set parent, centred, rescaled and hidden, or destroys it when no
 * parent is set.
 */
using System;
using UnityEngine;

public class SplashyBehaviour : MonoBehaviour
{
    [SerializeField]
    private GameObject parent;

    [SerializeField]
    private Vector3 scale;

    public void reconnect()
    {
        if (parent != null)
        {
            base.transform.parent = parent.transform;
            base.transform.localPosition = Vector3.zero;
            // Restores the stored scale, since the object may be moved or sized while detached.
            base.transform.localScale = scale;
            base.gameObject.SetActive(false);
        }
        else
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }
}
