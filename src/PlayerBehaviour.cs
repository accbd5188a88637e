/*
 * Drives a 2D platformer character in the physics step. FixedUpdate turns input into a rigidbody
 * velocity and a constant force, covering walking, jumps with a grace period after leaving ground,
 * a three-phase dash and knockback. OnCollisionStay2D collects contact normals, which FixedUpdate
 * uses to keep the force from pushing into surfaces and then clears. GetUpgrade and GetDamaged are
 * called from pickups and hazards.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerBehaviour : MonoBehaviour
{
    List<Vector2> collisionNormals;
    public Collider2D mainCollider;
    public BoxCollider2D feetCollider;
    public Message sendMessageTo;
    Rigidbody2D playerRigidbody;
    ConstantForce2D playerForce;
    LayerMask collisionCheck;
    float knockbackTimeLeft;
    Vector2 knockbackDirection;
    public int numberOfAirJumps = 1;
    int timesJumped;
    public int numberOfDashes = 1;
    int timesDashed;
    public float movementMultiplier = 1;
    public float jumpMovementMultiplier = 1;
    public float jumpMultiplier = 50;
    public float jumpReduction = 0.01f;
    public float jumpCancelReduction = 0.95f;
    public float canJumpTime = 0.1f;
    public float walkSpeed = 3;
    public float runSpeed = 6;
    public float dashSpeed = 100;
    public float dashBuildUp = 0.1f;
    public float dashTime = 0.5f;
    public float dashLag = 0.1f;
    float dashTimeLeft;
    Vector2 dashDirection;
    bool dashButtonPressed;
    public float drag = 0.7f;
    public float gravity = 1;
    public float axisThreshhold = 0.1f;
    public float knockbackSpeed = 30;
    public float knockbackTime = 0.5f;
    Vector2 lookingDirection = new Vector2(1, 0);
    /// <summary>
    /// Grace timer, refilled to canJumpTime while standing and counted down each physics step; a
    /// jump while it is positive does not use up an air jump.
    /// </summary>
    float leftGround;
    bool jumpPressed;
    /// <summary>
    /// False from a jump until the player stops rising; until then UsesMovementSkill reports a
    /// skill in use.
    /// </summary>
    bool jumpEnded;
    Animator animator;

    // Start is called before the first frame update
    void Start()
    {
        collisionNormals = new List<Vector2>();
        playerRigidbody = GetComponent<Rigidbody2D>();
        playerForce = GetComponent<ConstantForce2D>();
        collisionCheck = LayerMask.GetMask("Level");
        animator = GetComponent<Animator>();
    }

    private void FixedUpdate()
    {
        leftGround -= Time.fixedDeltaTime;
        bool onGround = feetCollider.IsTouchingLayers(collisionCheck);
        float horizontalAxis = Input.GetAxisRaw("Horizontal");
        float verticalAxis = Input.GetAxisRaw("Vertical");
        Vector2 velocityChange = playerRigidbody.velocity;
        Vector2 constantForce = playerForce.force;
        
        if(onGround) {
            constantForce.x = horizontalAxis  * movementMultiplier;
            if(!UsesMovementSkill()) {
                timesDashed = 0;
                timesJumped = 0;
                leftGround = canJumpTime;
            }
        } else {
            // Airborne, the force blends its previous value with input: jumpMovementMultiplier
            // 0.5, previous 1 and input -1 give 0; at 1 the force is kept.
            constantForce.x = constantForce.x * jumpMovementMultiplier + horizontalAxis * movementMultiplier * (1 - jumpMovementMultiplier);
        }

        velocityChange.x *= drag;

        // Drag applies once always and again when input is idle or opposes the motion: with drag
        // 0.7, speed 10 becomes 7 when steering along, 4.9 otherwise.
        if(horizontalAxis < axisThreshhold && horizontalAxis > -axisThreshhold) {
            velocityChange.x *= drag;         
        } else if(velocityChange.x * horizontalAxis < 0) {
            velocityChange.x *= drag;       
        }

        float speed = walkSpeed;
        if(Input.GetAxisRaw("SlowDown") <= axisThreshhold) {
            speed = runSpeed;
        }

        if (velocityChange.x > speed) {
            velocityChange.x = speed;
        } else if (velocityChange.x < -speed) {
            velocityChange.x = -speed;
        }

        float jumpAxis = Input.GetAxisRaw("Jump");
        bool canJump = !UsesMovementSkill() && (leftGround > 0 || timesJumped < numberOfAirJumps);
        if (jumpAxis > axisThreshhold && !jumpPressed && canJump) {
            // Once the grace time is gone, the jump is an air jump and counts against
            // numberOfAirJumps.
            if(leftGround <= 0) {
                timesJumped++;
            }
            // Vertical force and speed are cleared first so a jump while falling rises as high as
            // one from rest.
            constantForce.y = 0;
            velocityChange.y = 0;
            playerRigidbody.AddForce(new Vector2(0f, jumpMultiplier));
            leftGround = 0;
            jumpEnded = false;
        }
        else if (jumpAxis > axisThreshhold && !jumpEnded) {
            constantForce.y = -gravity;
            if(velocityChange.y <= 0) {
                jumpEnded = true;
            }
        }
        else {
            // Releasing early shrinks upward speed each step, e.g. by 0.95, cutting the jump
            // short.
            constantForce.y = -gravity;
            if(velocityChange.y > 0) {
                velocityChange.y *= jumpCancelReduction;
            } else {
                jumpEnded = true;
            }
        }

        jumpPressed = (jumpAxis > axisThreshhold);
        
        foreach(Vector2 normal in collisionNormals) {
            // This equals the dot product of force and normal; when it is negative, that component
            // is removed: force (2,-1) against normal (0,1) gives -1 and leaves (2,0).
            float normalMovement = constantForce.magnitude * Mathf.Cos(Vector2.Angle(constantForce, normal) * Mathf.Deg2Rad);
            if(normalMovement < 0) {
                constantForce -= normalMovement * normal;
            }
        }

        if(horizontalAxis > axisThreshhold || horizontalAxis < -axisThreshhold) {
            lookingDirection.x = Mathf.Sign(horizontalAxis);
        }

        if(Input.GetAxisRaw("Dash") > axisThreshhold) {
            // A dash needs a new press, a dash left since the last landing, and no dash running.
            if(!dashButtonPressed && numberOfDashes > timesDashed && dashTimeLeft <= 0) {
                animator.SetBool("DashStarted", true);
                dashButtonPressed = true;
                // Defaults give 0.7 s: build-up above 0.6, moving from 0.6 down to 0.1, lag below
                // 0.1.
                dashTimeLeft = dashBuildUp + dashTime + dashLag;
                timesDashed++;
                playerRigidbody.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePosition;
            }
        } else {
            dashButtonPressed = false;
        }

        if(dashTimeLeft > 0) {
            dashTimeLeft -= Time.fixedDeltaTime;

            // Build-up: the player is held still and the direction is re-read each step, falling
            // back to the facing direction, so the last input before moving wins.
            if(dashTimeLeft > dashTime + dashLag) {
                velocityChange = Vector2.zero;
                constantForce = Vector2.zero;
                if(Mathf.Abs(horizontalAxis) > axisThreshhold || Mathf.Abs(verticalAxis) > axisThreshhold) {
                    dashDirection = new Vector2(horizontalAxis, verticalAxis);
                } else {
                    dashDirection = new Vector2(lookingDirection.x, 0);
                }
                dashDirection.Normalize();
                dashDirection *= dashSpeed;
            }
            else if(dashTimeLeft < dashLag) {
                animator.SetBool("DashStarted", false);
                animator.SetBool("DashMoving", false);
            }
            else {
                animator.SetBool("DashMoving", true);

                constantForce = Vector2.zero;
                float timeLeft = dashTimeLeft - dashLag;
                // Speed falls linearly from twice dashSpeed at the start of the moving phase to
                // dashSpeed at its end.
                velocityChange = dashDirection + dashDirection * (timeLeft / dashTime);
                playerRigidbody.constraints = RigidbodyConstraints2D.FreezeRotation;
            }
        }

        if(knockbackTimeLeft > 0) {
            // Knockback runs after the dash, so it overrides dash velocity; it also falls from
            // twice knockbackSpeed to knockbackSpeed.
            velocityChange = knockbackDirection + knockbackDirection * (knockbackTimeLeft / knockbackTime);
            knockbackTimeLeft -= Time.deltaTime;
        }

        playerForce.force = constantForce;
        playerRigidbody.velocity = velocityChange;
        collisionNormals = new List<Vector2>();
    }

    private void OnCollisionStay2D(Collision2D collisionInfo) {
        if(!collisionInfo.collider.isTrigger) {
            foreach(var contact in collisionInfo.contacts) {
                collisionNormals.Add(contact.normal);
            }
        }
    }

    bool UsesMovementSkill() {
        return !jumpEnded || dashTimeLeft > 0 || knockbackTimeLeft > 0;
    }

    void InterruptStartups() {
        // Only a dash still in build-up is cancelled, with the freeze and flag it set; a moving dash keeps
        // its timer.
        if(dashTimeLeft > dashLag + dashTime) {
            dashTimeLeft = 0;
            playerRigidbody.constraints = RigidbodyConstraints2D.FreezeRotation;
            animator.SetBool("DashStarted", false);
        }
    }

    public void GetUpgrade(UpgradeBehaviour.UpgradeType type) {
        switch(type) {
            case UpgradeBehaviour.UpgradeType.AirJump:
                numberOfAirJumps++;
                break;
            case UpgradeBehaviour.UpgradeType.Dash:
                numberOfDashes++;
                break;
            case UpgradeBehaviour.UpgradeType.HighJump:
                // Each HighJump multiplies the jump force: 50 becomes 75, then 112.5.
                jumpMultiplier *= 1.5f;
                break;
        }
        sendMessageTo.SetMessage(type);
    }

    public void GetDamaged(Vector2 collisionDirection, Collider2D playerColliderHit) {
        // Only hits on the main collider count; touches on the feet collider do nothing.
        if (playerColliderHit != mainCollider) {
            return;
        }
        // Hits are ignored in a dash's moving phase, which with defaults means dashTimeLeft
        // between 0.1 and 0.6. Outside a dash, dashTimeLeft is at most 0, so hits land; a hit
        // during build-up also cancels the dash.
        if(dashTimeLeft < dashLag || dashTimeLeft > dashLag + dashTime) {
            InterruptStartups();
            playerRigidbody.velocity = Vector2.zero;
            knockbackTimeLeft = knockbackTime;
            knockbackDirection = collisionDirection * knockbackSpeed;
        }
    }
}
