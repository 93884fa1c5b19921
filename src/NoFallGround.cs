/*
 * Provides a temporary floor under a character. StartGroundActive turns on an animated collider,
 * holds it for five seconds, and then polls each frame until the character's ground checkers touch
 * ground not tagged NoFallGround, at which point the collider and animation are switched off.
 * SetPosAndGroundChecker must be called before activation, because the coroutine reads the
 * checkers it stores and the floor is moved to the character's revive x. When the game-wide
 * noFallGroundActivated flag is set, no coroutine starts and Start leaves the animator active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NoFallGround : MonoBehaviour
{

    Animator _animator;
    bool _active;
    Transform[] groundCheckList;
    Collider2D[] collidersDetected;

    [SerializeField] Collider2D _noFallCollider;
    bool isCharacterCurrentlyGrounded;

    [SerializeField]
    LayerMask groundLayer;
    float timer;
    // Start is called before the first frame update
    void Start()
    {
        _animator = GetComponent<Animator>();
        _animator.SetBool("active", GamePlayVariables.Instance.noFallGroundActivated);
        _noFallCollider.enabled = false;
    }

    public void StartGroundActive()
    {
        if (!GamePlayVariables.Instance.noFallGroundActivated)
            StartCoroutine(GroundActiveCoroutine());
    }

    public void RemoveGroundActive()
    {
        // The coroutine and animation are cancelled only while timer is at most 1: during the last
        // second of the hold, during the ground search, or before any activation. The collider is
        // switched off in every case.
        if (!GamePlayVariables.Instance.noFallGroundActivated && timer <= 1)
        {
            StopAllCoroutines();
            _animator.SetBool("active", false);
        }
        _noFallCollider.enabled = false;
    }

    public void SetPosAndGroundChecker(GenericCharacterStateController character)
    {
        groundCheckList = character.characterStayOnGroundScript.groundCheckList;
        transform.position = new Vector3(character.reviveXPos, transform.position.y, 0);

    }

    IEnumerator GroundActiveCoroutine()
    {
        _animator.SetBool("active", true);
        _noFallCollider.enabled = true;
        bool realGroundFound = false;
        // timer is shared with RemoveGroundActive, which reads it to decide whether cancelling is
        // still allowed.
        timer = 5.0f;

        while (timer > 0)
        {
            timer -= Time.deltaTime;
            yield return null;
        }

        while (!realGroundFound)
        {
            foreach (var checker in groundCheckList)
            {
                collidersDetected =
                    Physics2D.OverlapCircleAll(checker.position, 0.1f,
                          groundLayer);
                isCharacterCurrentlyGrounded |= (collidersDetected.Length) > 0;
            }

            // The tag test reads collidersDetected, which holds the hits of the last checker in
            // the list.
            if (isCharacterCurrentlyGrounded && collidersDetected.Length > 0)
            {
                bool hasOnlyNoFall = true;
                foreach (Collider2D col in collidersDetected)
                {
                    if (col.tag != "NoFallGround")
                        hasOnlyNoFall = false;
                }
                // Real ground needs at least one hit without the NoFallGround tag, so standing
                // only on this floor keeps the loop polling.
                realGroundFound = !hasOnlyNoFall;
            }
            yield return null;
        }

        //when grounded, the no-fall collider goes
        _noFallCollider.enabled = false;
        _animator.SetBool("active", false);

    }
}
