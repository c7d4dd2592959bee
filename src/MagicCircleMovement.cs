/*
 * A circle follows the player's shoulder, and holding the left mouse button pulls it toward the
 * player's centre. Once it is close enough, time slows and player movement is locked. Releasing
 * the button fires it at the cursor, creating a temporary target object that it glides toward.
 * While it is out, E swaps the player with the circle and Q swaps the player with a nearby object;
 * both destroy the target and re-arm the circle. It shares Time.timeScale and the player
 * controller's disableMovement flag with the rest of the game.
 */
using UnityEngine;

/// <summary>
/// Manages the movement and behavior of a magic circle object.
/// </summary>
public class MagicCircleMovement : MonoBehaviour
{
    Transform target_pos;
    bool aiming;

    [SerializeField] PlayerController pc;

    [SerializeField] Transform shoulderOfPlayer;
    [SerializeField] Transform player;

    [SerializeField] bool isShotable;

    [SerializeField]
    [Tooltip("While player aiming, circle will get close to player. " +
             "This variable about to how much distance will be enough for shooting. default is 2")]
    float distanceForShootable = 2;
    [Header("Movement Of Magic Circle"), SerializeField]
    [Tooltip("Variable of magic circle's movement speed while player move")]
    private float speedForDeafultFollow;
    [SerializeField]
    [Tooltip("The speed value of the sphere as it approaches the center of the player")]
    private float speedOfApproachingToCenter;
    [SerializeField]
    [Tooltip("The speed at which the sphere moves towards the target point after being fired")]
    private float speedOfMoveToTargetPos;

    private void Awake()
    {
        isShotable = true;
    }

    void Update()
    {
        // Slow motion is undone gradually whenever the mouse is not held, so releasing aim before
        // firing also restores time.
        if (!aiming && Time.timeScale != 1)
        {
            FixTimescale();
        }
        if (isShotable)
        {
            if (aiming)
            {
                MoveToPlayerCenter();

                // Firing becomes possible only after the lerp has pulled the circle within
                // distanceForShootable of the player. Releasing earlier just sends it back to the
                // shoulder.
                if (Vector2.Distance(transform.position, player.position) < distanceForShootable)
                {
                    DoSlowMotion();
                    pc.disableMovement = true;
                    if (!Input.GetMouseButton(0))
                    {
                        // This is cleared before firing so that from the next frame the circle
                        // takes the flying branch and aiming input is ignored.
                        isShotable = false;
                        ShotWithCircle();
                    }
                }
            }
            else
            {
                MoveToPlayerShoulder();
            }

            // aiming is set after the movement above, so on the frame the button is first pressed
            // the circle still heads for the shoulder.
            if (Input.GetMouseButton(0))
            {
                aiming = true;
            }
            else
            {
                aiming = false;
            }
        }
        else
        {
            // With a factor of deltaTime times speed, each frame covers a fixed fraction of the
            // remaining gap. For example, speed 10 at 60 fps closes about 17% per frame, easing in
            // without landing exactly on the target.
            transform.position =
                Vector3.Lerp(transform.position, target_pos.position, Time.deltaTime * speedOfMoveToTargetPos);
        }

        if (!isShotable)
        {
            if (Input.GetKeyDown(KeyCode.E))
            {
                Vector3 firstLocation = player.position;
                // The player and circle trade places. The trail is cleared so the jump draws no
                // streak, and coyote time is cleared so the player cannot ground-jump from the old
                // spot.
                player.position = transform.position;
                transform.position = firstLocation;
                GetComponent<TrailRenderer>().Clear();
                Camera.main.GetComponent<Animator>().SetTrigger("Shake");
                pc.ResetGroundRemember();
                isShotable = true;
                Destroy(target_pos.gameObject);
            }

            if (Input.GetKeyDown(KeyCode.Q))
            {
                // This searches within radius 2 of the circle on object_layer. Whether or not
                // anything is found, the target is destroyed and the circle is re-armed.
                Collider2D interact_obj = Physics2D.OverlapCircle(transform.position, 2, object_layer);
                if (interact_obj != null)
                {
                    Vector3 firstLocation = player.position;
                    player.position = interact_obj.transform.position;
                    interact_obj.transform.position = firstLocation;
                    Camera.main.GetComponent<Animator>().SetTrigger("Shake");
                    pc.ResetGroundRemember();
                }

                Destroy(target_pos.gameObject);
                isShotable = true;
            }
        }
    }

    private void MoveToPlayerCenter() // SPEED LERP TO PLAYER
    {
        transform.position =
            Vector3.Lerp(transform.position, player.position, Time.deltaTime * speedOfApproachingToCenter);
    }

    private void MoveToPlayerShoulder() // SPEED SLIDE TO PLAYER'S SHOULDER
    {
        transform.position =
            Vector3.Slerp(transform.position, shoulderOfPlayer.position, Time.deltaTime * speedForDeafultFollow);
    }

    private void ShotWithCircle()
    {
        pc.disableMovement = false;
        // The cast to Vector2 drops the camera's depth, so the target lies on the z = 0 plane.
        var mousePos = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);

        target_pos = new GameObject().transform;
        target_pos.name = "Target Pos";

        // This is the vector from the circle to the cursor. Its length limits the raycast, so only
        // obstacles between the two stop the shot.
        var targetCord = new Vector3(mousePos.x, mousePos.y, 0) - transform.position;

        RaycastHit2D hit =
            Physics2D.Raycast(transform.position, targetCord, targetCord.magnitude, obstacle_layer);
        if (hit.collider != null)
        {
            // The target is pulled back along the shot direction by 1 / targetPrecious units so
            // the circle stops short of the wall. For example, 4 gives 0.25 units.
            target_pos.position = hit.point - (Vector2)targetCord.normalized / targetPrecious;
        }
        else
        {
            target_pos.position = mousePos;
        }
    }

    private void DoSlowMotion()
    {
        Time.timeScale = .16f;
        // Scaling the physics step with timeScale keeps the physics rate constant in real time:
        // 0.16 × 0.02 = 0.0032 s per step.
        Time.fixedDeltaTime = Time.timeScale * .02f;
    }

    private void FixTimescale()
    {
        // For example, at 60 fps each frame adds about 0.167, so time climbs from 0.16 back to 1
        // in about six frames, regardless of the current slowdown.
        Time.timeScale += 10f * Time.unscaledDeltaTime;
        Time.timeScale = Mathf.Clamp(Time.timeScale, 0f, 1f);
        Time.fixedDeltaTime = Time.timeScale * .02f;
        pc.disableMovement = false;
    }


    [Header("Teleport Variables")]
    [SerializeField] LayerMask object_layer;
    [Header("Teleport Variables")]
    [SerializeField] LayerMask obstacle_layer;
    /// <summary>
    /// Larger values move the stopping point closer to the obstacle hit.
    /// </summary>
    [SerializeField] [Tooltip("This variable about how precious magic circle get close to target position after it gets shot. " +
                              "increasing the value will make the shot go closer.")]
    private float targetPrecious;
}
