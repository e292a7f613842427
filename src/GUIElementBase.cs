/*
 * Exposes open and close events whose handlers sit in protected delegate fields, so derived
 * elements can invoke them while outside code can only subscribe.
 */
using System;
using UnityEngine;
public abstract class GUIElementBase : MonoBehaviour
{
    protected Action onThisOpened;
    public event Action OnThisOpened
    {
        add { onThisOpened += value; }
        remove { onThisOpened -= value; }
    }
    protected Action onThisClosed;
    public event Action OnThisClosed
    {
        add { onThisClosed += value; }
        remove { onThisClosed -= value; }
    }
}
