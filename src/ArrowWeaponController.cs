/*
 * Drives one pooled arrow from launch to removal. Init resets it for a flight, and the collision
 * detector's four events send enemy, ground, off-limit and hazard contacts to handlers. The enemy,
 * ground and hazard handlers act only while isFlying is set and clear it, so one of them resolves
 * the flight. Hammer arrows add an area wave on impact, and TNT arrows explode instead of
 * sticking; both reach enemies through DetectEnemyInCircle and OnArrowAttackEnemy. An arrow then
 * either stays parented under a brick's ProjectilesInBrickManager or ends in DestroyArrow.
 * SetCurrentActionScoringData has to run before any enemy hit, because OnArrowAttackEnemy writes
 * into the object it creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using SmartLocalization;

public class ArrowWeaponController : ProjectileWeaponController 
{
    /// <summary>
    /// When set, OnDrawGizmos draws the TNT blast radius in red and the hammer wave radius in
    /// yellow around the arrow in the editor.
    /// </summary>
    [SerializeField] private bool debugDrawGizmo;

    [SerializeField] private float fadeSpeed = 1f;
    /// <summary>
    /// Raised when the arrow counts as missed: it stuck in a brick from a plain ground hit, it left
    /// the limits before grounding, or an area blast found no enemy and there was no earlier hit.
    /// </summary>
    [HideInInspector] public UnityEvent OnProjectileLostEvent = new UnityEvent();

    /// <summary>
    /// Prefab type read from PoolableObject in Awake; Hammer_arrow turns on the shock-wave branches
    /// in the impact handlers.
    /// </summary>
    private PoolableObject.Types type;
    private ArrowCollisionDetector collisionDetector;
    protected ArcherArrowCustomPhysic arrowPhysic;
    private TrailRenderer arrowTrailRenderer;
    protected SpriteRenderer arrowSpriteRenderer;
    /// <summary>
    /// Created lazily and reused across flights of this instance; OnArrowAttackEnemy fills in the
    /// hit fields and hands it to the damaged enemy.
    /// </summary>
    private ScoringModel.ActionScoringData currentActionScoringData;
    /// <summary>
    /// True from Init until the first handled contact; it gates the collision handlers and the
    /// sorting-layer switch in Update.
    /// </summary>
    public bool isFlying;
    /// <summary>
    /// Limits each flight to one hammer wave; Init clears it.
    /// </summary>
    private bool shockWaveEmitted;

    [HideInInspector]
    public bool isTntArrow;

    [HideInInspector]
    public bool isGrounded;

    [HideInInspector]
    public bool enemyHitted;

    [HideInInspector]
    public bool isMultiple;

    [HideInInspector]
    public ProjectileGroup projectileGroupScript;

    Animator arrowAnimator;

    /// <summary>
    /// The 0.4 is replaced in Awake by the prefab's trail time. SpeedUpTrail shortens trail.time,
    /// so Init and DestroyArrow restore it from this value.
    /// </summary>
    private float initialTimeOfTrail = 0.4f;

    public ScoringModel.ActionScoringData CurrentActionScoringData { get { return currentActionScoringData; } }

    /// <summary>
    /// Caches the child components and subscribes the handlers. Pooled reuse goes through Init
    /// rather than Awake, so the listeners are not added again when the arrow is reused.
    /// </summary>
    private void Awake()
    {
        type = GetComponent<PoolableObject>().PrefabType;
        collisionDetector = GetComponentInChildren<ArrowCollisionDetector>();
        arrowPhysic = GetComponentInChildren<ArcherArrowCustomPhysic>();
        arrowTrailRenderer = GetComponentInChildren<TrailRenderer>();
        arrowTrailRenderer.sortingLayerName = "Projectiles Front";
        arrowSpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        arrowAnimator = GetComponent<Animator>();
        collisionDetector.OnEnemyCollisionTriggerEntered.AddListener(OnArrowTouchEnemy);
        collisionDetector.OnGroundCollisionTriggerEntered.AddListener(OnContactWithGround);
        collisionDetector.OnOffLimitCollisionTriggerEntered.AddListener(OnOffLimitReached);
        collisionDetector.OnHazardCollisionTriggerEntered.AddListener(OnContactWithHazard);
        initialTimeOfTrail = arrowTrailRenderer.time;
    }

    /// <summary>
    /// Once the arrow starts descending (negative vertical force), it moves from Projectiles Front
    /// to Projectiles; Init and DestroyArrow set the front layer back.
    /// </summary>
    protected virtual void Update()
    {
        if (isFlying && arrowPhysic.AppliedVerticalForce < 0f)
        {
            arrowSpriteRenderer.sortingLayerName = "Projectiles";
        }
    }

    /// <summary>
    /// Call before each launch of a pooled arrow. It shows the sprite again, re-enables the
    /// collision detector and physics that the impact handlers turned off, and restores the trail.
    /// </summary>
    public void Init()
    {
        arrowAnimator.SetBool("hidden", false);
        if (collisionDetector != null)
        {
            collisionDetector.gameObject.SetActive(true);
        }
        isFlying = true;
        enemyHitted = false;
        arrowSpriteRenderer.sortingLayerName = "Projectiles Front";
        arrowPhysic.enabled = true;
        // Cancels a pending fade or destroy coroutine or delayed DestroyArrow from the previous
        // use, which would otherwise pool this arrow mid-flight.
        StopAllCoroutines();
        CancelInvoke();
        arrowTrailRenderer.Clear();
        arrowTrailRenderer.enabled = true;
        arrowTrailRenderer.time = initialTimeOfTrail;
        isGrounded = false;
        shockWaveEmitted = false;
    }

    /// <summary>
    /// Clears the TNT flag whenever the arrow is deactivated or pooled, so a reused arrow is plain
    /// unless the shooter sets the flag again.
    /// </summary>
    void OnDisable()
    {
        isTntArrow = false;
    }

    /// <summary>
    /// Spawns the wave FX and boom sound at the arrow. Only non-TNT arrows deal the area damage
    /// here, because a TNT arrow's blast is handled by TntEndOfArrow.
    /// </summary>
    private void EmitHammerWave()
    {
        shockWaveEmitted = true;
        GameObject hammerWave = PoolManager.Instance.FxPool.GetObjectForType(PoolableObject.Types.FX_Hammer_wave, false);
        hammerWave.transform.position = transform.position;

        // play sfx
        GameObject sfxBoom = PoolManager.Instance.AudioPool.GetObjectForType(PoolableObject.Types.SFX_arrowImpact_boom, false);
        sfxBoom.transform.position = transform.position;
        sfxBoom.GetComponent<SfxLauncher>().Play();

        if(!isTntArrow)
        {
            DetectEnemyInCircle(GamePlayVariables.Instance.HammerExplosionRadius);
        }
    }

    /// <summary>
    /// Copies the shot flags, localized weapon suffix, isTntArrow and isMultiple as they stand at
    /// call time. Those two fields therefore need to be set before this call for the scoring data
    /// to carry them.
    /// </summary>
    public void SetCurrentActionScoringData(Vector3 projectileInitialPosition, bool isJumpshot, bool isBackwardShot, bool isQuickShot)
    {
        if (currentActionScoringData == null)
        {
            currentActionScoringData = new ScoringModel.ActionScoringData();
        }
        currentActionScoringData.jumpShot = isJumpshot;
        currentActionScoringData.quickShot = isQuickShot;
        currentActionScoringData.backwardShot = isBackwardShot;
        currentActionScoringData.projectileInitialPos = projectileInitialPosition;
        currentActionScoringData.actionWeaponSuffix = LanguageManager.Instance.GetTextValue(ScoringModel.SCORING_ACTION_WEAPON_ARROW_SUFFIX);
        currentActionScoringData.TntShot = isTntArrow;
        currentActionScoringData.isMultiple = isMultiple;
    }

    /// <summary>
    /// Handles a direct hit. TNT arrows explode. Other arrows turn off their detector so no further
    /// hits are reported, stick to the enemy's brick if it has a ProjectilesInBrickManager, deal
    /// damage, and are removed at end of frame.
    /// </summary>
    private void OnArrowTouchEnemy(GameObject attackedEnemy)
    {
        if (isFlying)
        {
            isFlying = false;
            enemyHitted = true;

            if (isTntArrow)
            {
                TntEndOfArrow();
            }
            else
            {
                collisionDetector.gameObject.SetActive(false);

                ProjectilesInBrickManager projectilesInBrickManagerComp = attackedEnemy.GetComponentInParent<ProjectilesInBrickManager>();

                if (projectilesInBrickManagerComp != null)
                {
                    transform.SetParent(projectilesInBrickManagerComp.transform);
                }
                arrowSpriteRenderer.sortingLayerName = "Projectiles Dead";
                OnArrowAttackEnemy(attackedEnemy);

                // play sfx
                GameObject sfxShot = PoolManager.Instance.AudioPool.GetObjectForType(PoolableObject.Types.SFX_shot_classic, false);
                sfxShot.GetComponent<SfxLauncher>().Play();


                // Unity cannot start a coroutine on an inactive object, so removal is scheduled
                // only while the arrow is active.
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(WaitForOneFrameBeforeAction());
                }

                if (!shockWaveEmitted && type == PoolableObject.Types.Hammer_arrow)
                {
                    EmitHammerWave();
                }
            }
        }
    }

    // avoid that the emptyBrick event is called before that the arrow is poolable
    IEnumerator WaitForOneFrameBeforeAction()
    {
        yield return new WaitForEndOfFrame();
        // Checks again because the arrow may have been pooled during the frame.
        if (gameObject.activeInHierarchy)
        {
            EndOfFadeAnimationEvent();
        }
    }

    /// <summary>
    /// Removes the arrow unless it is TNT; for TNT arrows, TntEndOfArrow schedules its own
    /// DestroyArrow.
    /// </summary>
    public void EndOfFadeAnimationEvent()
    {
        if (!isTntArrow)
        {
            DestroyArrow();
        }
    }

    /// <summary>
    /// Shrinks the trail's lifetime at three times scaled time, stepping about every 0.01 s, then
    /// hides the trail once it reaches the target. Example: going from 0.4 to 0.1 at 60 fps removes
    /// 0.05 per frame, which takes 6 frames.
    /// </summary>
    IEnumerator SpeedUpTrail(float valueBeforeDisappear)
    {
        while (arrowTrailRenderer.time > valueBeforeDisappear)
        {
            arrowTrailRenderer.time -= Time.deltaTime * 3;
            yield return new WaitForSeconds(0.01f);
        }
        arrowTrailRenderer.enabled = false;
    }

    /// <summary>
    /// Fills in the hit data and passes it to the enemy body. projectileFinalPos is the enemy
    /// root's position raised by the height of its first SpriteRenderer, or of its first
    /// MeshRenderer if there are no sprites. For example, a root at y=2 with a 1.5-unit-tall sprite
    /// gives y=3.5. Throws when the collider has no EnemyBodyTakeDamage.
    /// </summary>
    private void OnArrowAttackEnemy(GameObject attackedEnemy)
    {
        EnemyStateController attackedStateController = attackedEnemy.GetComponentInParent<EnemyStateController>();

        EnemyBodyTakeDamage attackedEnemyBody = attackedEnemy.GetComponent<EnemyBodyTakeDamage>();

        if (attackedEnemyBody != null)
        {
            // The hit box's EnemyWeakPointScore decides the headshot flag, which also chooses the
            // stronger haptic.
            currentActionScoringData.isHeadshot = attackedEnemy.GetComponent<EnemyWeakPointScore>().headHitBox;
            if (currentActionScoringData.isHeadshot)
            {
                HapticPlugin.PrepareAndPlay(HapticPlugin.Type.WARNING);
            }
            else
            {
                HapticPlugin.PrepareAndPlay(HapticPlugin.Type.WARNING_SMALL);
            }
            

            currentActionScoringData.enemyPos = attackedEnemy.transform.position;
            currentActionScoringData.projectileFinalPos = attackedStateController.transform.position;
            if (attackedStateController.GetComponentsInChildren<SpriteRenderer>().Length != 0)
            {
                currentActionScoringData.projectileFinalPos.y += attackedStateController.GetComponentsInChildren<SpriteRenderer>()[0].bounds.size.y;
            }
            else
            {
                currentActionScoringData.projectileFinalPos.y += attackedStateController.GetComponentsInChildren<MeshRenderer>()[0].bounds.size.y;
            }
            attackedEnemyBody.OnEnemyDamagedByCharacter(currentActionScoringData);

            // No-op when reached from the wave's own DetectEnemyInCircle, since EmitHammerWave sets
            // shockWaveEmitted first.
            if (!shockWaveEmitted && type == PoolableObject.Types.Hammer_arrow)
            {
                EmitHammerWave();
            }

        }
        else
        {
            throw new MissingComponentException("The enemy " + attackedStateController.name + " misses the EnemyBodyTakeDamage component");
        }
    }

    /// <summary>
    /// Acts only while the arrow is falling, so rising through a brick is ignored. Non-TNT hammer
    /// arrows stick, emit the wave and are removed at end of frame, and TNT arrows explode. Other
    /// arrows stick in the brick and count as lost, or are removed at once when the brick has no
    /// ProjectilesInBrickManager.
    /// </summary>
    protected virtual void OnContactWithGround(GameObject collidedWorldBrick)
    {
        bool isGoingDownBeforeTouchingGround = arrowPhysic.AppliedVerticalForce < 0f;

        if (isGoingDownBeforeTouchingGround && isFlying)
        {
            isFlying = false;

            if(type == PoolableObject.Types.Hammer_arrow && !isTntArrow)
            {
                arrowSpriteRenderer.sortingLayerName = "ProjectilesOnGround";
                ProjectilesInBrickManager projectilesInBrickManagerComp = collidedWorldBrick.GetComponentInParent<ProjectilesInBrickManager>();
                if (projectilesInBrickManagerComp != null)
                {
                    projectilesInBrickManagerComp.AddProjectileToBrick(gameObject);
                    isGrounded = true;
                }

                StartCoroutine(WaitForOneFrameBeforeAction());

                if (!shockWaveEmitted)
                {
                    EmitHammerWave();
                }
                HapticPlugin.PrepareAndPlay(HapticPlugin.Type.LIGHT);

            }
            else if(isTntArrow && isGoingDownBeforeTouchingGround)
            {
                TntEndOfArrow();
            }
            else
            {
                // Contact with a brick carrying HazardWeaponCollision leaves the detector and
                // physics enabled and starts no trail fade.
                if (collidedWorldBrick.GetComponent<HazardWeaponCollision>() == null)
                {
                    collisionDetector.gameObject.SetActive(false);
                    arrowPhysic.enabled = false;
                    arrowTrailRenderer.enabled = true;
                    if (gameObject.activeInHierarchy)
                    {
                        StartCoroutine(SpeedUpTrail(0.1f));
                    }
                }
                arrowSpriteRenderer.sortingLayerName = "ProjectilesOnGround";
                ProjectilesInBrickManager projectilesInBrickManagerComp = collidedWorldBrick.GetComponentInParent<ProjectilesInBrickManager>();
                if (projectilesInBrickManagerComp != null)
                {
                    projectilesInBrickManagerComp.AddProjectileToBrick(gameObject);
                    OnProjectileLostEvent.Invoke();
                    isGrounded = true;

                    HapticPlugin.PrepareAndPlay(HapticPlugin.Type.LIGHT);
                }
                else
                {
                    DestroyArrow();
                }
            }
        }
    }

    /// <summary>
    /// Treated like a hit: enemyHitted keeps the arrow from counting as missed in ProjectileGroup.
    /// Plain arrows fade their trail to zero and are removed after 0.5 s.
    /// </summary>
    public void OnContactWithHazard(GameObject collidedWorldBrick)
    {
        if (isFlying)
        {
            isFlying = false;
            enemyHitted = true;

            collisionDetector.gameObject.SetActive(false);
            arrowPhysic.enabled = false;


            arrowSpriteRenderer.sortingLayerName = "ProjectilesOnGround";

            ProjectilesInBrickManager projectilesInBrickManagerComp = collidedWorldBrick.GetComponentInParent<ProjectilesInBrickManager>();

            if (projectilesInBrickManagerComp != null)
            {
                projectilesInBrickManagerComp.AddProjectileToBrick(gameObject);
                isGrounded = true;
            }

            if (type == PoolableObject.Types.Hammer_arrow && !isTntArrow)
            {
                // avoid that the emptyBrick event is called before that the arrow is poolable
                StartCoroutine(WaitForOneFrameBeforeAction());
                if (!shockWaveEmitted)
                {
                    EmitHammerWave();
                }
            }
            else if (isTntArrow)
            {
                TntEndOfArrow();
            }
            else
            {
                arrowTrailRenderer.enabled = true;
                StartCoroutine(SpeedUpTrail(0f));

                Invoke("DestroyArrow", 0.5f);
            }
        }
    }

    /// <summary>
    /// Runs whether or not the arrow is flying. The arrow counts as lost only if it was not already
    /// stuck in a brick, and a null argument suppresses the event.
    /// </summary>
    private void OnOffLimitReached(GameObject offLimitGo)
    {
        isFlying = false;
        arrowPhysic.enabled = false;

        if (!isGrounded && offLimitGo != null)
        {
            OnProjectileLostEvent.Invoke();
        }
        DestroyArrow();
    }

    /// <summary>
    /// The explosion FX is detached from the arrow so it is no longer its child when the arrow is
    /// hidden and pooled. Enemies are then damaged within TntExplosionRadius.
    /// </summary>
    private void HandleTntExplosion()
    {
        GameObject explosionFX = PoolManager.Instance.FxPool.GetObjectForType(PoolableObject.Types.Fx_Explosion, false);
        explosionFX.transform.position = transform.position;
        explosionFX.transform.SetParent(null);

        // play sfx
        GameObject sfxBoom = PoolManager.Instance.AudioPool.GetObjectForType(PoolableObject.Types.SFX_arrowImpact_boom, false);
        sfxBoom.transform.position = transform.position;
        sfxBoom.GetComponent<SfxLauncher>().Play();

        HapticPlugin.PrepareAndPlay(HapticPlugin.Type.STRONG_BOUNCE);
        DetectEnemyInCircle(GamePlayVariables.Instance.TntExplosionRadius);
    }

    /// <summary>
    /// Any overlapping box with EnemyWeakPointScore sets enemyHitted, but only non-head boxes are
    /// attacked and counted. Achievement progress is reported out of 4 only when the count is 4 or
    /// less, including 0. With no colliders at all, the arrow is reported lost unless it already
    /// hit an enemy.
    /// </summary>
    private void DetectEnemyInCircle(float radius)
    {
        // Shifting 1 by the layer index builds a mask holding only that layer's bit.
        Collider2D[] circleColliders = Physics2D.OverlapCircleAll(transform.position, radius, 1 << LayerMask.NameToLayer("EnemyBodyForDamage"));
        int enemiesKilledInExplosion = 0;
        if (circleColliders.Length > 0)
        {
            foreach (Collider2D coll in circleColliders)
            {
                EnemyWeakPointScore enemyWeakPointScoreComp = coll.GetComponent<EnemyWeakPointScore>();
                if (enemyWeakPointScoreComp != null)
                {
                    enemyHitted = true;
                    if (!enemyWeakPointScoreComp.headHitBox)
                    {
                        OnArrowAttackEnemy(coll.gameObject);
                        enemiesKilledInExplosion ++;
                    }
                }
            }
			
			if (enemiesKilledInExplosion <= 4) {
			
				AchievementManager.Instance.ReportAchievementProgress (AchievementManager.achievementID.kill_arrow_lvl1, enemiesKilledInExplosion, 4, false);
			}
        }
        else
        {
            if (!enemyHitted)
            {
                OnProjectileLostEvent.Invoke();
            }
        }
    }

    /// <summary>
    /// Hides the arrow through the animator's hidden flag and stops collision and physics so it
    /// cannot trigger again. It then schedules removal in 0.5 s and explodes immediately.
    /// </summary>
    public void TntEndOfArrow()
    {
        collisionDetector.gameObject.SetActive(false);
        arrowPhysic.enabled = false;
        arrowAnimator.SetBool("hidden", true);
        Invoke("DestroyArrow", 0.5f);
        HandleTntExplosion();
    }

    private void OnDrawGizmos()
    {
        if(debugDrawGizmo)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, GamePlayVariables.Instance.TntExplosionRadius);
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.position, GamePlayVariables.Instance.HammerExplosionRadius);
        }
    }

    /// <summary>
    /// Restores the sorting layer, alpha and trail length that the next flight expects. Adding
    /// Color.black adds 1 to alpha, undoing any fade while leaving RGB unchanged. A multiple-shot
    /// arrow is only deactivated; its ProjectileGroup pools the whole volley.
    /// </summary>
    public void DestroyArrow()
    {
        arrowSpriteRenderer.sortingLayerName = "Projectiles Front";
        arrowSpriteRenderer.color += Color.black;
        arrowTrailRenderer.time = initialTimeOfTrail;
        if (!isMultiple)
        {
            DestroyProjectile();
        }
        else
        {
            gameObject.SetActive(false);
            if (projectileGroupScript != null && projectileGroupScript.gameObject != null)
            {
                projectileGroupScript.CheckProjectileGroup();
            }
            
        }
    }

    /// <summary>
    /// Runs the same group check as DestroyArrow's multiple branch, without removing this arrow.
    /// </summary>
    public void CheckProjectileGroupBeforeCheckProjectileGroup()
    {
        if (projectileGroupScript != null && projectileGroupScript.gameObject != null)
        {
            projectileGroupScript.CheckProjectileGroup();
        }
    }
}
