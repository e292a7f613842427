/*
 * Animates one resource icon. DoDrop flies it to a counter icon and tells that icon to run its
 * tween, and doUse moves it to a given point. Both destroy the object when finished.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropItem : MonoBehaviour
{
	public Image Icon;
	public Text Count;

    public void DoDrop(bool moveRight, StoreIcon target)
    {
        // The target's position in this object's own local space, used as the tween's destination.
        var to = transform.InverseTransformPoint(target.transform.position);
        gameObject.SetActive(true);
        var tween = TweenDrop.Begin(gameObject, 2.4f, to);
        tween.method = UITweener.Method.EaseIn;
        // The offset sign flips with direction, -100 when moving right.
        tween.offset =  moveRight?-100:100;
        tween.eventReceiver = gameObject;
        tween.onFinished.Add(new EventDelegate(() =>
        {
            target.DoTween(false);
            Destroy(gameObject);
        }));
    }

    public void doUse(Vector3 positionTo)
    {
        gameObject.SetActive(true);
        var tween = TweenPosition.Begin(gameObject, 2f, positionTo);
        tween.method = UITweener.Method.EaseOut;
        tween.eventReceiver = gameObject;
        tween.onFinished.Add(new EventDelegate(() =>
        {
            Destroy(gameObject);
        }));        
    }
}
