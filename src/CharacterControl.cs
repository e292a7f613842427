/*
 * Walks a character toward a target point. SetTargetPoint starts movement, and each frame Update
 * advances it through the CharacterController and crossfades the walk or run animation. Coming
 * within 0.1 units stops it and returns it to idle, while Teleport and StopMovement end movement
 * directly.
 */
using UnityEngine;

/// <summary>
/// Local control
/// </summary>
public class CharacterControl : MonoBehaviour
{
    public bool move;

    public float speed = 0.7f;
    private float stopDistance = 0.1f;
    private float moveSpeed = 0.0f;

    private Vector3 targetPoint;
    private CharacterController controller;

    public string idleAnimation;
    public string walkAnimation;
    public string runAnimation;
    private string currentAnimation = string.Empty;
    public bool run;

    void Start()
    {
        controller = GetComponent<CharacterController>();
    }
    void Update()
    {
        if (Move())
        {
            if (run)
            {
                Play(runAnimation);
            }
            else
            {
                Play(walkAnimation);
            }
        }
        else if (currentAnimation == walkAnimation || currentAnimation == runAnimation)
        {
            Play(idleAnimation);
        }
    }

    public void Play(string animationName)
    {
        // Crossfading only on a change keeps calls made every frame from restarting the fade.
        if (currentAnimation != animationName)
        {
            GetComponent<Animation>().CrossFade(animationName);
            currentAnimation = animationName;
        }
    }

    public void Idle()
    {
        Play(idleAnimation);
    }

    public void Teleport(Transform teleportPoint)
    {
        StopMovement();
        transform.position = teleportPoint.position;
        transform.eulerAngles = teleportPoint.eulerAngles;
    }

    public void SetTargetPoint(Vector3 newPoint)
    {
        targetPoint = newPoint;
        move = true;
    }

    public void StopMovement()
    {
        move = false;
        moveSpeed = 0f;
        // run is cleared too, so the next target is walked to unless run is set again.
        run = false;
    }

    public void LookAtTargetPoint()
    {
        transform.LookAt(new Vector3(targetPoint.x, transform.position.y, targetPoint.z));
    }

    private bool Move()
    {
        if (move == false)
        {
            return false;
        }

        LookAtTargetPoint();

        // The distance is measured in 3D, height included.
        float distance = Vector3.Distance(transform.position, targetPoint);

        if (distance < stopDistance)
        {
            StopMovement();
            return false;
        }
        
        moveSpeed = Time.deltaTime * speed;

        Vector3 forward = transform.TransformDirection(Vector3.forward);

        // A constant downward part keeps the controller pressed to the ground, e.g. speed 0.7 and
        // a 0.02 s frame move 0.014 forward and 0.014 down.
        controller.Move((forward + new Vector3(0, -1, 0)) * moveSpeed);

		// Height is clamped so the character never stays below 0.
		if (transform.position.y < 0)
		{
			transform.position = new Vector3(transform.position.x, 0, transform.position.z);
		}

        return true;
    }    
}
