/*
 * Drives one character from Rewired input with movement forces, a jump on cooldown, and an attack
 * on cooldown that pushes overlapping players away. Update runs attack, input, movement and jump
 * in that order, ticks the timers, and reports this character's fall count to GameState by
 * playerId. Dropping below y -5 plays the death sound once. Dropping below -100 counts a fall and
 * respawns the character at (0, 6, 0) at rest. GroundDetection sets grounded, and each jump clears
 * it.
 */
using UnityEngine;
using Rewired;

public class MyCharacter : MonoBehaviour
{

    public float moveSpeed = 3.0f;
    public float rotationSpeed = 10.0f;
    private int deaths;
    // Rewired id for the player.
    public int playerId;
    public GameObject starParticles;
    public Transform animationPos;

    public float jumpSpeed;
    public float maxSpeed;
    public float dividingSpeed;
    public float bumpForce;
    public float pushExplosionForce;
    public float pushExplosionUpwardsForce;

    // The Rewired Player
    private Player player;

    private Rigidbody rb;
    // The movement vector of the player
    private Vector3 moveVector;
    public bool grounded;
    /// <summary>
    /// Cooldowns in seconds, ticked by TimerDown. Decrementing stops once a timer is below zero, so
    /// each settles just under 0.
    /// </summary>
    float jumpTimer;
    float walkTimer;
    float attackTimer;
    float attackAnimationTimer;
    public bool isAttacking;
    GameState gState;
    MenuBehaviour mBev;

    AudioSource source;
    public  AudioClip[] bumpSounds;
    public AudioClip[] jumpSounds;
    public AudioClip deathSound;

    bool isFalling;

    public Animator anim; 
    void Awake()
    {
        player = ReInput.players.GetPlayer(playerId);
        source = GetComponent<AudioSource>();
        rb = GetComponent<Rigidbody>();
        // Both components must be on an active object tagged "Canvas", or the lookup throws.
        gState = GameObject.FindGameObjectWithTag("Canvas").GetComponent<GameState>();
        mBev = GameObject.FindGameObjectWithTag("Canvas").GetComponent<MenuBehaviour>();
    }
    public void groundCheck(bool check)
    {
        grounded = check;
    }
    void Update()
    {
        Attack();
        GetInput();
        ProcessInput();
        Jump();
        TimerDown();
        if (playerId == 0)
        {
            gState.playerOneCount(deaths);
        }
        else if(playerId == 1)
        {
            gState.playerTwoCount(deaths);
        }
        else if(playerId == 2)
        {
            gState.playerThreeCount(deaths);
        }
        else if(playerId == 3)
        {
            gState.playerFourCount(deaths);
        }
        // isFalling limits the sound to once per fall, and the respawn below clears it.
        if(transform.position.y < -5 && !isFalling)
        {
            source.pitch = Random.Range(0.65f, 1.05f);
            source.PlayOneShot(deathSound, 0.5f);
            isFalling = true;
        }
        if (transform.position.y < -100)
        {
            deaths++;
            transform.position = new Vector3(0, 6, 0);
            // Zeroing the velocity stops the respawned character from keeping its fall speed.
            rb.velocity = new Vector3(0, 0, 0);
            isFalling = false;
        }
        if (player.GetButtonDown("Pause"))
        {
            mBev.ClickToPause();
        }
    }

    void bSounds()
    {
        source.clip = bumpSounds[Random.Range(0, bumpSounds.Length)];
        source.pitch = Random.Range(0.75f, 1.25f);
        source.Play();
    }
    void jSounds()
    {
        source.clip = jumpSounds[Random.Range(0, jumpSounds.Length)];
        source.pitch = Random.Range(0.75f, 1.25f);
        source.Play();
    }
    void TimerDown()
    {
        if(jumpTimer >=0)
        {
            jumpTimer -= 1 * Time.deltaTime;
        }
        if(walkTimer >= 0)
        {
            walkTimer -= 1 * Time.deltaTime;
        }
        if(attackTimer >= 0)
        {
            attackTimer -= 1 * Time.deltaTime;
        }
    }
    void Jump()
    {
        if (player.GetButtonDown("Jump") && grounded == true && jumpTimer <= 0)
        {
            // The jump is a single frame's force scaled by the physics step, so its height does not
            // vary with frame rate; jumpSpeed has to be large to compensate.
            rb.AddForce(Vector3.up * jumpSpeed * Time.fixedDeltaTime);
            grounded = false;
            jumpTimer = 1.5f;
            anim.SetTrigger("Jump");
            jSounds();
        }
    }
    void Attack()
    {
        if (player.GetButtonDown("Attack") && attackTimer <= 0)
        {
            anim.SetTrigger("Attack");
            // Attacks are at least 1.7 seconds apart, and jumps at least 1.5.
            attackTimer = 1.7f;
            isAttacking = true;
            Instantiate(starParticles, animationPos.position, Quaternion.identity);
            Instantiate(starParticles, animationPos.position, Quaternion.identity);
            if (attackTimer <= 0)
            {
                isAttacking = false;
            }
        }
    }
    void GetInput()
    {
        // Get the input from the Rewired Player. All controllers that the Player owns will contribute, so it doesn't matter
        // whether the input is coming from a joystick, the keyboard, mouse, or a custom controller.


        moveVector.x = player.GetAxis("Move Horizontal"); // get input by name or action id
        moveVector.z = player.GetAxis("Move Vertical");
    }
    void ProcessInput()
    {
        if(walkTimer <= 0)
        {
            // Once 0.6 seconds pass without stick input, horizontal velocity closes 2 × deltaTime
            // of its gap to zero each frame, and vertical velocity is untouched.
            rb.velocity = Vector3.Lerp(rb.velocity,new Vector3(0,rb.velocity.y, 0),2 * Time.deltaTime);
        }
        // Above y 2, steering input cuts horizontal speed by 1/1.05, about 5%, each frame.
        if(transform.position.y > 2)
        {
            if (moveVector.x != 0 || moveVector.z != 0)
            {
                rb.velocity = new Vector3(rb.velocity.x / 1.05f, rb.velocity.y, rb.velocity.z / 1.05f);
            }
        }
        if (moveVector.x != 0 || moveVector.z != 0)
        {
            // Re-armed on every input frame, so the easing above starts 0.6 seconds after the
            // stick is released.
            walkTimer = 0.6f;
            rb.AddForce(Vector3.forward * moveVector.z * moveSpeed * Time.deltaTime);
            rb.AddForce(Vector3.right * moveVector.x * moveSpeed * Time.deltaTime);
            anim.SetBool("isWalking", true);
        }
        else if(Mathf.Abs(rb.velocity.x) > maxSpeed || Mathf.Abs(rb.velocity.z) > maxSpeed)
        { 
            // Divides by dividingSpeed each frame until the speed is back under maxSpeed.
            rb.velocity = new Vector3(rb.velocity.x / dividingSpeed, rb.velocity.y, rb.velocity.z / dividingSpeed);
            anim.SetBool("isWalking", true);
        }
        else if(Mathf.Abs(rb.velocity.x) <= .1f && Mathf.Abs(rb.velocity.z) <= .1f)
        {
            anim.SetBool("isWalking", false);
        }
    }

    void OnCollisionEnter(Collision other)
    {
        // Plain contact is handled here only while not attacking; attack pushes come through
        // OnTriggerStay.
        if(other.gameObject.tag == "Player" && isAttacking == false)
        {
            bSounds();
            // The impulse grows with the distance between centres, and both bodies get equal and
            // opposite shares. Centres 1 unit apart with bumpForce 5 give each body an impulse of
            // 5.
            Vector3 dir = (other.gameObject.transform.position - transform.position) * bumpForce;
            other.gameObject.GetComponent<Rigidbody>().AddForce(dir, ForceMode.Impulse);
            rb.AddForce(-dir, ForceMode.Impulse);
        }
    }
    void OnTriggerStay(Collider other)
    {
        if (other.tag == "Player" && isAttacking == true)
        {
            bSounds();
            // Repeats on every physics step of overlap, so the push builds with contact time, and
            // this character takes no recoil.
            other.GetComponent<Rigidbody>().AddForce((other.transform.position - transform.position) * pushExplosionForce, ForceMode.Impulse);

            print("det skjer");
        }
        else if (other.tag != "Player")
        {
            // Overlap with any trigger not tagged "Player" clears the attack state, which stops
            // further attack pushes.
            isAttacking = false;
        }
    }
}
