/*
 * Tints a set of sprites for being under water or resets them to white, and on each jump starts a
 * separate animator at this object's current position.
 */
using UnityEngine;

public class FishyBehaviour : MonoBehaviour
{
    [SerializeField]
    private Animator onJumpOut;

    [SerializeField]
    private Animator onJumpIn;

    [SerializeField]
    private Color underwater;

    [SerializeField]
    private SpriteRenderer[] sprites;

    public void setUnderwater()
    {
        foreach (SpriteRenderer spriteRenderer in sprites)
        {
            spriteRenderer.color = underwater;
        }
    }

    public void jumpOut()
    {
        foreach (SpriteRenderer spriteRenderer in sprites)
        {
            spriteRenderer.color = Color.white;
        }

        onJumpOut.gameObject.SetActive(true);
        // Needs a parent; the animator moves up to the grandparent, or to the scene root if there
        // is none, so it stops following this object's parent.
        onJumpOut.transform.parent = base.transform.parent.parent;
        onJumpOut.transform.position = base.transform.position;
        onJumpOut.Play("out");
    }

    public void jumpBack()
    {
        setUnderwater();
        onJumpIn.gameObject.SetActive(true);
        onJumpIn.transform.parent = base.transform.parent.parent;
        onJumpIn.transform.position = base.transform.position;
        onJumpIn.Play("in");
    }
}
