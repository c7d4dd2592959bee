/*
 * This is a 2D platformer controller. Update reads ground and wall overlaps, clamps wall-slide
 * speed, and handles jumps through a jump-press buffer and a coyote-time window. It also grants
 * air jumps, which are refreshed on landing and on the first wall contact, and reports a fall
 * below y = -50 as a death. FixedUpdate drives horizontal velocity and flips the sprite. Other
 * scripts can set disableMovement to block input, or call ResetGroundRemember to cancel coyote
 * time.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// A class representing a player controller script.
/// </summary>
public class PlayerController : MonoBehaviour
{
    float moveInput;

    private Rigidbody2D rb;
    bool isLookingRight = true, facingRight, isGrounded;
    bool isTouchingFront, wallSliding;
    private bool firstJump = true;

    /// <summary>
    /// Jump buffer: this stays positive for a short time after W is pressed and counts down every
    /// frame, possibly below zero.
    /// </summary>
    private float fJumpPressedRemember;
    /// <summary>
    /// Coyote time: this stays positive for a short time after the player was last grounded.
    /// </summary>
    private float fGroundRemember;

    /// <summary>
    /// This is set to 1 on landing and raised to 2 by the first wall contact.
    /// </summary>
    int airJumpCount;
    private bool firstWallTouch;

    [Header("Movement Variables"), SerializeField]
    [Tooltip("Movement speed of player")]
    private float speed = 1f;
    [Tooltip("Sets how high the player will jump")] [SerializeField]
    private float jumpPower = 10f;
    [SerializeField] private bool airJumpEnable = true;

    [Header("Jump Variables"), SerializeField]
    [Tooltip("Position variable that plays a role in whether the character is on the ground and represents the toes")]
    Transform groundChecker;
    [SerializeField]
    [Tooltip("Layer mask of ground")]
    LayerMask groundLayer;

    [SerializeField] private bool wallJumpEnable;
    [SerializeField] float wallSlidingSpeed;
    [SerializeField] LayerMask wallLayer;
    [SerializeField] Transform frontChecker;

    [Header("Settings For Better Feeling"), SerializeField]
    private float fJumpPressedRememberTime = .2f;
    [SerializeField] private float fGroundRememberTime = .2f;

    public bool disableMovement;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        HandleAnimations();

        isGrounded = Physics2D.OverlapCircle(groundChecker.position, .2f, groundLayer);
        isTouchingFront = Physics2D.OverlapCircle(frontChecker.position, .1f, wallLayer);

        // Sliding requires front wall contact, being airborne, and horizontal input being held.
        if (isTouchingFront && !isGrounded && Input.GetAxisRaw("Horizontal") != 0)
        {
            wallSliding = true;
        }
        else
        {
            wallSliding = false;
        }

        if (wallSliding)
        {
            // Only falling speed is limited, to -wallSlidingSpeed; upward speed passes through
            // unchanged.
            rb.velocity = new Vector2(rb.velocity.x, Mathf.Clamp(rb.velocity.y, -wallSlidingSpeed, float.MaxValue));
            // This happens once per airborne stretch, since landing clears firstWallTouch. Either
            // branch leaves 2 jumps: 1 becomes 2, and 0 becomes 2.
            if (!firstWallTouch && wallJumpEnable)
            {
                if (airJumpCount == 1)
                {
                    airJumpCount += 1;
                    firstWallTouch = true;
                }

                else
                {
                    airJumpCount += 2;
                    firstWallTouch = true;
                }
            }
        }

        fJumpPressedRemember -= Time.deltaTime;
        fGroundRemember -= Time.deltaTime;

        if (!disableMovement)
        {
            if (Input.GetKeyDown(KeyCode.W)) //wasd
            {
                fJumpPressedRemember = fJumpPressedRememberTime;
            }

            if (fJumpPressedRemember > 0)
            {
                // A buffered press becomes a ground jump within the coyote window. The buffer is
                // zeroed so the same press is not reused.
                if (fGroundRemember > 0 && firstJump)
                {
                    fJumpPressedRemember = 0;
                    rb.velocity = Vector2.up * jumpPower;
                    // 0.05 s later firstJump goes false, so the leftover coyote time cannot give a
                    // second ground jump until landing resets the flag.
                    StartCoroutine(firstJumpCounter());
                }

                else if (Input.GetKeyDown(KeyCode.W) && airJumpEnable && airJumpCount > 0)
                {
                    rb.velocity = Vector2.up * jumpPower;
                    airJumpCount--;
                }
            }
        }

        if (isGrounded)
        {
            // The refresh comes after the jump code, so a jump uses the timer value from the
            // previous frame.
            fGroundRemember = fGroundRememberTime;
        }

        if (isGrounded)
        {
            // Landing restores one air jump and re-enables the wall bonus.
            airJumpCount = 1;
            firstJump = true;
            firstWallTouch = false;
        }

        if (transform.position.y < -50)
        {
            // Falling off the level is treated like a death trigger.
            GameManager.gm.Death();
        }
    }

    void FixedUpdate()
    {
        if (!disableMovement)
        {
            moveInput = Input.GetAxis("Horizontal");
            // Horizontal velocity is replaced outright and vertical velocity is kept. While
            // movement is disabled, the last horizontal speed persists.
            rb.velocity = new Vector2(moveInput * speed, rb.velocity.y);
            Flip(moveInput);
        }
    }

    private void Flip(float moveInput)
    {
        if (moveInput > 0 && !isLookingRight)
        {
            // This sets x scale to exactly ±1, replacing any other x scale magnitude.
            transform.localScale = new Vector2(1, transform.localScale.y);
            isLookingRight = true;
        }

        else if (moveInput < 0 && isLookingRight)
        {
            transform.localScale = new Vector2(-1, transform.localScale.y);
            isLookingRight = false;
        }
    }

    private void HandleAnimations()
    {
        Animator animator = GetComponent<Animator>();

        if (animator != null)
        {
            // Because the velocity is multiplied by input, this is 0 with no input even if the
            // body is still moving.
            animator.SetFloat("Speed", Mathf.Abs(rb.velocity.x * Input.GetAxis("Horizontal")));
            animator.SetFloat("yVelocity", rb.velocity.y);
            animator.SetBool("isJumping", !isGrounded);
        }
    }

    public void ResetGroundRemember()
    {
        // This is called after teleports, so the player cannot ground-jump using coyote time
        // earned at the old position.
        fGroundRemember = 0;
    }
    private IEnumerator firstJumpCounter()
    {
        // WaitForSeconds uses scaled time, so under the 0.16 slow motion this lasts about 0.31 s
        // in real time.
        yield return new WaitForSeconds(0.05f);
        firstJump = false;
    }
}
