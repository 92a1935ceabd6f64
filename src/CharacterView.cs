/*
 * Drives one character through a small state machine tied to a single input key. Update reads the
 * key by state: a grounded character jumps, and an airborne one starts a charge. Each state change
 * replaces the one coroutine in stateCorout, which sets the Rigidbody2D gravity and velocity.
 * Collisions put the character back to grounded, recolour a ball it touches and play impact
 * effects. SetupCharacter assigns the key, starting state and colour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterView : MonoBehaviour
{
    private KeyCode inputKey;
    private CharacterState currentState;
    private float charge = 0;
    private bool isBlue = false;

    public Sprite charBlueSprite;
    public Sprite charOrangeSprite;

    private const float jumpSpeed = 10;
    private const float jumpGravityIncreaseAcceleration = 10f;
    private const float fallGravityScale = 3f;
    private const float chargeTime = 1f;

    private const float minStompSpeed = 10f;
    private const float maxStompSpeed = 35f;

    private const float maxImpactCalculated = 40f;
    private const float minImpactCalculated = 10f;

    private const int maxSplatterParticleCount = 30;
    [SerializeField]
    private ParticleSystem splatterPS;

    /// <summary>
    /// Holds the running state coroutine so the next state change can stop it; JumpChargeSound is
    /// started separately and is not tracked here.
    /// </summary>
    IEnumerator stateCorout;

    public void SetupCharacter(KeyCode _inputKey, bool _isBlue) {
        inputKey = _inputKey;
        currentState = CharacterState.jump;
        isBlue = _isBlue;
        GetComponentInChildren<SpriteRenderer>().sprite = isBlue ? charBlueSprite : charOrangeSprite;
    }

    private void Update()
    {
        switch (currentState)
        {
            case CharacterState.grounded:
                if (Input.GetKeyDown(inputKey))
                    Jump();
                break;
            case CharacterState.jump:
                if (Input.GetKeyDown(inputKey))
                    JumpCharge();
                break;
        }

        ManageAnimation();
    }

    private void ManageAnimation()
    {
        Animator anim = GetComponentInChildren<Animator>();
        anim.SetBool("grounded", currentState == CharacterState.grounded);
        anim.SetFloat("ySpeed", GetComponent<Rigidbody2D>().velocity.y);
        anim.SetBool("charge", currentState == CharacterState.jumpcharge);
    }

    private void Jump()
    {
        currentState = CharacterState.jump;
        GetComponent<Rigidbody2D>().velocity = new Vector2(0, jumpSpeed);

        // Stopping the previous state coroutine keeps an older one from overwriting the gravity
        // scale set below.
        if (stateCorout != null)
            StopCoroutine(stateCorout);

        SFXManager.Play(SFX.jump, 0.5f, 1);

        stateCorout = JumpCorout();
        StartCoroutine(stateCorout);
    }

    IEnumerator JumpCorout()
    {
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        rb.gravityScale = 1;

        // Gravity stays at 1 while the key is held, which gives a longer jump; both loops end as
        // soon as the state leaves jump.
        while (currentState == CharacterState.jump && Input.GetKey(inputKey))
            yield return 0;

        while (currentState == CharacterState.jump && rb.velocity.y > 0)
        {
            // After release, gravity grows by 10 per second while the character still rises, e.g.
            // 0.2 s after release it is 3, which cuts the jump short.
            rb.gravityScale += Time.deltaTime * jumpGravityIncreaseAcceleration;
            yield return 0;
        }

        rb.gravityScale = fallGravityScale;
        yield return 0;
    }

    private void JumpCharge()
    {
        currentState = CharacterState.jumpcharge;

        if (stateCorout != null)
            StopCoroutine(stateCorout);

        stateCorout = JumpChargeCorout();
        StartCoroutine(stateCorout);
    }

    IEnumerator JumpChargeCorout()
    {
        StartCoroutine(JumpChargeSound());

        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        // Zero velocity and zero gravity hold the character still in mid-air while charging.
        rb.velocity = new Vector2(0, 0);

        rb.gravityScale = 0;
        charge = 0;

        // Charging ends on key release, after one second, or when a collision changes the state.
        while (currentState == CharacterState.jumpcharge && Input.GetKey(inputKey) && charge < chargeTime)
        {
            charge += Time.deltaTime;
            yield return 0;
        }

        if (currentState == CharacterState.jumpcharge)
        {
            rb.gravityScale = fallGravityScale;
            // Charge maps linearly onto downward speed: a charge of 0.4 gives Lerp(10, 35, 0.4) =
            // 20; Update has no key handling for stomp, so the character stays in it until a
            // collision grounds it.
            rb.velocity = new Vector2(0, -Mathf.Lerp(minStompSpeed, maxStompSpeed, charge));
            currentState = CharacterState.stomp;
        }
        yield return 0;
    }

    IEnumerator JumpChargeSound()
    {
        yield return new WaitForSeconds(0.15f);

        while (currentState == CharacterState.jumpcharge)
        {
            // Pitch rises with charge, from 1 toward 2 at a full second.
            SFXManager.Play(SFX.jump, 0.5f, 1 + charge);
            yield return new WaitForSeconds(0.15f);
        }

        yield return 0;
    }

    private void Grounded()
    {
        currentState = CharacterState.grounded;
    }

    private void OnCollisionEnter2D(Collision2D col) {
        // A Ground-tagged collider, or a first contact point below the character's pivot, counts
        // as landing; this also ends a stomp or a charge.
        if (col.collider.tag == "Ground" || col.contacts[0].point.y < transform.position.y)
        {
            Grounded();
        }

        Ball ball = col.gameObject.GetComponent<Ball>();
        if (ball != null)
        {
            // The ball takes the colour of whichever character touched it last.
            ball.SetColor(isBlue);
        }

        float impact = GetComponent<Rigidbody2D>().velocity.magnitude;
        splatterPS.Emit((int)((impact - minStompSpeed) / maxSplatterParticleCount * maxSplatterParticleCount));
        // Volume scales with speed: a speed of 20 plays at 20 / 40 = 0.5.
        SFXManager.Play(SFX.bump, impact / maxImpactCalculated, 1);
    }

    private void OnCollisionStay2D(Collision2D col) {
        // Repeats the landing check while contact lasts, so a character resting on a surface stays
        // grounded.
        if (col.collider.tag == "Ground" || col.contacts[0].point.y < transform.position.y)
        {
            Grounded();
        }
    }
}
