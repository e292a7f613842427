/*
 * Drives one on-screen tutorial pointer through a static instance that Awake sets, whose Image
 * shows either a bouncing arrow or a hand. PlayAnim first kills every running tween through
 * StopAllAnims. It then either bounces an arrow at a single point in a yoyo loop, or plays a
 * restarting sequence that fades the hand in, moves it through each later point and fades it out.
 * Each tween it starts is stored in the static Tweeners list so the next call can kill it.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;
using UnityEngine.UI;

public class TArrow : MonoBehaviour {
    public Image ArrowSprite;

    /// <summary>
    /// Set in Awake. The static members other than PlayAnim and StopAllAnims use it without a null
    /// check, so calling them before Awake throws a NullReferenceException.
    /// </summary>
    static TArrow instance;

    const string CURSOR_HAND = "hand1";
    const string CURSOR_HAND_POINT = "hand2";
    const string CURSOR_ARROW_DOWN = "help_arrow_down";
    const string CURSOR_ARROW_RIGHT = "help_arrow_right";
    
    const float ARROW_OFFSET     = 100f;
    const float HAND_OFFSET_X    = 90f;
    const float HAND_OFFSET_Y    = -55f;
    const float HAND_MOVE_TIME   = 0.5f;
    private static Color _arrowColorFrom = new Color(28f / 255f, 92f / 255f, 197f / 255f, 255f);
    private static Color _arrowColorTo = new Color(36f / 255f, 98f / 255f, 107f / 255f, 255f);
    /// <summary>
    /// Opaque and fully transparent black, the two ends of the hand fade in PlayAnim's sequence.
    /// </summary>
    private static Color _handColor = new Color(0 / 256f, 0 / 256f, 0 / 256f, 1f);
    private static Color _handColorTransparent = new Color(0 / 256f, 0 / 256f, 0 / 256f, 0f);
    
    
    public const int ANIM_CATCH = 1;
    public const int ANIM_ARROW = 2;
    
    static List<IHOTweenComponent> Tweeners = new List<IHOTweenComponent>();
    
    public static bool waitFlag = false;
    
    void Awake() {
        instance = this;
        // Starts at the arrow offset, the same position SetCursor gives arrow sprites.
        instance.transform.localPosition = new Vector2(0f, ARROW_OFFSET);
    }

    public static bool visible {
        get { return instance.ArrowSprite.enabled; }
        set { instance.ArrowSprite.enabled = value; }
    }

    /// <summary>
    /// Converts a world point to HUD-local coordinates and zeroes z.
    /// </summary>
    public static Vector3 WorldToScreenCoord(Vector3 vec) {
        Vector3 screenPos = HUD.instance.WorldToLocal(vec);
        screenPos.z = 0;
        return screenPos;
    }
    
    /// <summary>
    /// Returns one fixed local position; num and id do not affect the result.
    /// </summary>
    public static Vector3 GetSeedCoord(int num, int id) {
        return new Vector3(-125.700f,75.6f);
    }
    
    /// <summary>
    /// coords are local positions of the pointer. A null or empty list, or a missing instance,
    /// returns right after StopAllAnims, so no tween is left running.
    /// </summary>
    public static void PlayAnim(List<Vector3> coords, TAroowPos pos = TAroowPos.top) {
        StopAllAnims();

        if (coords == null || instance == null || coords.Count <= 0) {
            return;
        }

        visible = true;

        const float timeFrom = 0.4f;

        // A single point gets a bouncing arrow. top and left both bounce downward, and any other
        // pos bounces to the right.
        if (coords.Count == 1) {
            instance.transform.localPosition = coords[0];

            if (pos == TAroowPos.top) {
                SetCursor(CURSOR_ARROW_DOWN);
                // Assigned again because SetCursor has just moved the transform to its default
                // offset.
                instance.transform.localPosition = coords[0];

                // Starts slightly squashed. The tween rises 70 units while restoring scale 1, and
                // Loops(-1, Yoyo) plays it back and forth endlessly.
                instance.transform.localScale = new Vector3(1.05f, 0.9f, 1f);

                Tweener t = HOTween.To(instance.transform, timeFrom,
                                                new TweenParms().
                                                    Prop("localPosition", instance.transform.localPosition + new Vector3(0f, 70f, 0f)).
                                                    Prop("localScale", new Vector3(1f, 1f, 1f)).
                                                    Ease(EaseType.EaseOutQuad).
                                                    Loops(-1, LoopType.Yoyo));
                t.Play();
                Tweeners.Add(t);

            } else if (pos == TAroowPos.left) {
                
                instance.transform.localPosition = coords[0];
                
                SetCursor(CURSOR_ARROW_DOWN);
                
                instance.transform.localScale = new Vector3(1.05f, 0.9f, 1f);

                instance.transform.localPosition = coords[0];

                Tweener t = HOTween.To(instance.transform, timeFrom,
                    new TweenParms().
                        Prop("localPosition", instance.transform.localPosition + new Vector3(0f, 70f, 0f)).
                        Prop("localScale", new Vector3(1f, 1f, 1f)).
                        Ease(EaseType.EaseOutQuad).
                        Loops(-1, LoopType.Yoyo));
                t.Play();
                Tweeners.Add(t);

            } else {
                
                // The right arrow is placed 120 units left of the target and bounces 70 units
                // toward it, with the squash axis swapped.
                SetCursor(CURSOR_ARROW_RIGHT);
                
                instance.transform.localScale = new Vector3(0.9f, 1.05f, 1f);

                instance.transform.localPosition = coords[0];
                instance.transform.localPosition += new Vector3(-120f, 0f, 0f);

                Tweener t = HOTween.To(instance.transform, timeFrom,
                    new TweenParms().
                        Prop("localPosition", instance.transform.localPosition + new Vector3(70f, 0f, 0f)).
                        Prop("localScale", new Vector3(1f, 1f, 1f)).
                        Ease(EaseType.EaseOutQuad).
                        Loops(-1, LoopType.Yoyo));
                t.Play();
                Tweeners.Add(t);

            }
        } else
        {
            SetCursor(CURSOR_HAND);

            instance.transform.localPosition = coords[0];
            // Overrides the opaque hand colour that SetCursor just set, so the fade-in starts from
            // invisible.
            instance.ArrowSprite.color = _handColorTransparent;

            Sequence mySequence = new Sequence(new SequenceParms().Loops(-1, LoopType.Restart));

            mySequence.Insert(0, HOTween.To(instance.ArrowSprite, 0.75f,
                                            new TweenParms().
                                                Prop("color", _handColor).
                                                Ease(EaseType.EaseInOutQuad)));

            
            // Starts at 1 because coords[0] is the starting point. With 3 points, one loop lasts
            // 0.75 + 2 × 0.5 + 0.5 = 2.25 s before it restarts.
            for (int i = 1; i < coords.Count; ++i) {
                mySequence.Append(HOTween.To(instance.transform, HAND_MOVE_TIME,
                                            new TweenParms().
                                                Prop("localPosition", coords[i]).
                                                Ease(EaseType.EaseInOutQuad)));
            }
            
            mySequence.Append(HOTween.To(instance.ArrowSprite, 0.5f,
                                        new TweenParms().
                                            Prop("color", _handColorTransparent).
                                            Ease(EaseType.EaseOutQuad)));
            
            mySequence.Play();
            Tweeners.Add(mySequence);
        }
    }

    /// <summary>
    /// Kills every tween PlayAnim recorded and empties the list. The pointer keeps whatever
    /// position, scale and colour the tweens last set.
    /// </summary>
    public static void StopAllAnims() {
        for (int i = 0; i < Tweeners.Count; ++i) {
            Tweeners[i].Kill();
        }

        Tweeners.Clear();

    }

    /// <summary>
    /// Swaps the sprite and resets position and colour by cursor kind: hand sprites go to (90, -55)
    /// in opaque black, arrows go to (0, 100) in _arrowColorFrom. Callers set their own position
    /// afterwards.
    /// </summary>
    static void SetCursor(string cursorType, bool invert = false) {
        instance.ArrowSprite.sprite = Sprites.GetSpriteByName(cursorType);

        instance.transform.localPosition = cursorType == CURSOR_HAND || cursorType == CURSOR_HAND_POINT
                                                  ? new Vector2(HAND_OFFSET_X, HAND_OFFSET_Y)
                                                  : new Vector2(0f, ARROW_OFFSET);

        instance.ArrowSprite.color = cursorType == CURSOR_HAND || cursorType == CURSOR_HAND_POINT
                                         ? _handColor
                                         : _arrowColorFrom;
    }

    /// <summary>
    /// Deactivates the pointer's whole game object, whereas visible only toggles the Image.
    /// </summary>
    static void OnHide() {
        instance.gameObject.SetActive(false);
    }
}
