/*
 * Drives a runner that moves right at a set speed. Touches on the left half of the screen stretch
 * or fold a pair of legs, which lowers a scaffold collider and lifts the body. Touches on the
 * right half trigger jumps and short hovers. Update reads touches into shared phase fields, drains
 * stamina and checks for death; FixedUpdate turns those fields into movement through
 * MoveByPushUpdate and then clears them. Items and enemies reach OnTriggerEnterInBall from a child
 * ball and start coin, heal, boost or damage handling. Start caches the transforms that Clear
 * restores, then disables the component.
 */
using UnityEngine;
using System.Collections;

public class Character : MonoBehaviour
{
    /// <summary>
    /// Leg sprites; the loops in Extend and _FoldFeet index exactly 0 and 1, so the array needs at
    /// least two entries.
    /// </summary>
    public tk2dSlicedSprite[] feet;
    public LayerMask InputLayerMask;

    public Rigidbody2D m_RigidBody;
    /// <summary>
    /// Collider used by every ground and ceiling probe; it starts as the normal collider and is
    /// repointed to the boost collider while boosted, so probe width follows the current body.
    /// </summary>
    private CircleCollider2D m_BodyCollider;
    public CircleCollider2D m_NormalBodyCollider;
    public CircleCollider2D m_BoostBodyCollider;
    /// <summary>
    /// Collider under the legs; its transform is lowered as the legs stretch, and IsGround and
    /// GetGround probe from it rather than from the body.
    /// </summary>
    public EdgeCollider2D m_Scaffold;
    private Transform m_ScaffoledTrans;
    /// <summary>
    /// Kept between 0 and StaminaMax by AddStamina; reaching exactly 0 ends the run in CheckArrive.
    /// </summary>
    private float m_CurrentStamina;
    private Vector3 m_LocalPosition;
    [SerializeField] private Camera m_UICamera;
    [SerializeField] private Transform m_BallTrans;
    private Transform m_CacheTrans;
    [SerializeField] private tk2dSprite m_Sprite;
    [SerializeField] private tk2dSpriteAnimator m_Animator;
    /// <summary>
    /// Jumps since the last ground contact; reset only when grounded while no jump coroutine is
    /// running.
    /// </summary>
    [SerializeField] private int m_JumpCount;
    public float ExtendSpeed = 3.0f;
    public float MaxExtension = 600.0f;
    public float FoldingSpeed = 1200.0f;
    public float MoveSpeed = 30.0f;
    public float JumpTime = 0.2f;
    public float JumpVelocity = 200.0f;
    public int MultiJumpMax = 3;
    public float MultiJumpVelocityRate = 0.8f;
    public float HoverTime = 0.1f;
    public float HoverVelocity = 150f;
    public float MinimumFootLength = 2f;
    public float StaminaMax = 300;
    public float StaminaReduceSpeed = 10.0f;
    public float DamageDuration = 1.5f;
    public float DamageIgnoreDuration = 0.5f;
    public float BoostDuration = 10.0f;
    public float BoostScale = 2.0f;
    public float BoostMoveSpeed = 60.0f;
    public static readonly int BOOST_COUNT = 3;
    private int m_CurrentCoin;
    private float[] m_InitFootLength = new float[2];
    /// <summary>
    /// Starting world and local positions of body and scaffold, captured in Start and written back
    /// by Clear.
    /// </summary>
    private Vector3 ChachePosition = Vector3.zero;
    private Vector3 ChacheLocalPosition = Vector3.zero;
    private Vector3 ScaffoledPosition = Vector3.zero;
    private Vector3 ScaffoledLocalPosition = Vector3.zero;

    private bool m_IsDead;
    public float DamageRate = 0.1f;
    private int m_CurrentBoost;
    private float m_PreviousJumpRate;
    public LayerMask GroundLayerMask;
    public float m_CorpseOffset;
    public ParticleSystem ParticleEffect;
    public GameObject DeadEffectPrefab;
    private Animation m_Animation;
    public Transform CacheTrans { get { return m_CacheTrans; } }
    public GameObject BoostEffectParticle;
    private float m_Timer;
    public int CurrentCoin { get { return m_CurrentCoin; } }
    public float CurrentDistance { get { return m_CacheTrans.position.x; } }
    public bool IsDead { get { return m_IsDead; } }
    private bool m_IsFolding;
    /// <summary>
    /// Last left-hand touch position and its change since the previous left-hand touch; Extend
    /// reads the y change.
    /// </summary>
    private Vector3 m_InputPosition;
    private Vector3 m_InputDeltaPosition;
    private bool m_IsInput;
    /// <summary>
    /// Time of the last flower pass; zero means none has happened yet.
    /// </summary>
    private float m_TimerFlower;
    /// <summary>
    /// Ended and Canceled both count as no touch, so these initial values start with no input.
    /// </summary>
    private TouchPhase m_LeftInput = TouchPhase.Ended;
    private TouchPhase m_RightInput = TouchPhase.Ended;
    private bool m_IsExtend;
    private bool m_IsBoost;
    private bool m_IsDamage;
    private bool m_IsJumping;
    private bool m_IsHovering;
    /// <summary>
    /// Start of the flower ray relative to the body, one unit left and twenty up, so the downward
    /// cast begins well above nearby ground.
    /// </summary>
    private Vector3 m_FlowerMargin = new Vector3(-1f, 20f, 0f);

    private void Start()
    {
        m_CacheTrans = transform;
        ChachePosition = m_CacheTrans.position;
        ChacheLocalPosition = m_CacheTrans.localPosition;
        m_LocalPosition = m_BallTrans.localPosition;
        m_ScaffoledTrans = m_Scaffold.transform;
        ScaffoledPosition = m_ScaffoledTrans.position;
        ScaffoledLocalPosition = m_ScaffoledTrans.localPosition;
        // Begins at normal size: only the normal collider is active and used for probes.
        m_BodyCollider = m_NormalBodyCollider;
        m_BoostBodyCollider.enabled = false;
        m_NormalBodyCollider.enabled = true;
        m_Animation = animation;

        BoostEffectParticle.gameObject.SetActive(false);
        // From here Update and FixedUpdate are not called until the component is enabled again;
        // Clear relies on the transforms cached above.
        enabled = false;
        Clear();
    }

    private void OnDrawGizmos()
    {
        // Before Start (in the editor's scene view) there is no collider to probe with.
        if (m_BodyCollider != null && IsGround())
        {
            Gizmos.DrawSphere(transform.position, 0.5f);
        }
    }

    /// <summary>
    /// Returns the runner to its cached start with full stamina, no motion and gravity scale 0.5,
    /// the same value _Hover restores. It needs Start to have run, because the cached transforms
    /// are null before it.
    /// </summary>
    public void Clear()
    {
        m_CacheTrans.position = ChachePosition;
        m_CacheTrans.localPosition = ChacheLocalPosition;
        m_ScaffoledTrans.position = ScaffoledPosition;
        m_ScaffoledTrans.localPosition = ScaffoledLocalPosition;
        m_CurrentStamina = StaminaMax;
        m_RigidBody.velocity = Vector3.zero;
        m_RigidBody.angularVelocity = 0f;
        m_RigidBody.gravityScale = 0.5f;
    }

    /// <summary>
    /// Skips everything once dead, so the death check below can start _DiedAnimation only once. At
    /// StaminaReduceSpeed 10 and StaminaMax 300, full stamina lasts 30 seconds without healing.
    /// </summary>
    public void Update()
    {
        if (!enabled || m_IsDead) { return; }
        m_IsInput = ApplyInput();
        AddStamina(-Time.deltaTime * StaminaReduceSpeed);
        CheckArrive();
        GenerateFlower();
    }

    private void FixedUpdate()
    {
        if (!enabled) { return; }
        // Movement runs only in the GAME state; ApplyInput reads touches only under the same
        // check.
        if (App.State.CurrentStateNo != ApplicationManager.STATE.GAME) { return; }
        MoveByPushUpdate();
        // Input is read in Update but used here, then reset only when a touch was seen. A Began
        // phase therefore stays visible to later FixedUpdates until a frame with a touch clears
        // it. The left hand is cleared to Canceled (no new touch), so only a real lift folds.
        ClearInput(m_IsInput);
    }

    /// <summary>
    /// Sorts each touch by screen half: left touches set m_LeftInput and track finger movement, and
    /// right touches set m_RightInput. With several touches on one side, the last one in
    /// Input.touches wins. It returns true whenever any touch exists, which tells FixedUpdate to
    /// clear the phases after use.
    /// </summary>
    private bool ApplyInput()
    {
        bool ret = false;

        if (App.State.CurrentStateNo != ApplicationManager.STATE.GAME) { return false; }

        if (!ret && Input.touchCount > 0)   //左手はボール移動、右手はジャンプ
        {
            ret = true;

            foreach (Touch touch in Input.touches)
            {
                if (touch.position.x < Screen.width / 2)
                {
                    m_LeftInput = touch.phase;
                    // The delta is measured from the previous left touch, even when that was an
                    // earlier finger. The very first delta starts from zero, so it equals the full
                    // position, and Extend clamps it to ±10.
                    m_InputDeltaPosition = touch.position;
                    m_InputDeltaPosition.x -= m_InputPosition.x;
                    m_InputDeltaPosition.y -= m_InputPosition.y;
                    m_InputPosition = touch.position;
                }
                else
                {
                    m_RightInput = touch.phase;
                }
            }
        }
        return ret;
    }

    public void ClearInput(bool input)
    {
        if (input)
        {
            m_RightInput = TouchPhase.Ended;
            m_LeftInput = TouchPhase.Canceled;
        }
    }

    /// <summary>歩きアニメーションへ</summary>
    public void StartWalk()
    {
        // Called every fixed step while grounded and not stretching. It queues the walk cross-fade
        // and plays Walk1 to Walk3 by stamina, leaving boost visuals untouched.
        if (!m_IsBoost)
        {
            m_Animation.CrossFadeQueued("Walk");
            var index = GetAnimationIndex();
            m_Animator.Play("Walk" + index);
            HideFoot();
        }
    }

    /// <summary>
    /// Every 0.25 s of game time it casts a 100-unit ray down from above the body and passes every
    /// ground hit along it to FlowerManager's Emit. Stacked ground colliders therefore each get a
    /// call.
    /// </summary>
    public void GenerateFlower()
    {
        // The first call only starts the timer, so the first pass happens a quarter second later.
        if (m_TimerFlower == 0f)
        {
            m_TimerFlower = Time.time;
        }
        if (Time.time - m_TimerFlower > 0.25f)
        {
            m_TimerFlower = Time.time;
            var hits = Physics2D.RaycastAll(m_CacheTrans.position + m_FlowerMargin, Vector3.down, 100, GroundLayerMask);
            foreach (var hit in hits)
            {
                Singleton<FlowerManager>.I.Emit(hit.point);
            }
        }
    }

    /// <summary>ホバリングアニメーションへ</summary>
    public void StartHover()
    {
        if (!m_IsBoost)
        {
            var index = GetAnimationIndex();
            m_Animator.Play("Fly" + index);
            HideFoot();
        }
    }

    /// <summary>
    /// Picks sprite set 1, 2 or 3 from the stamina ratio. With StaminaMax 300, a stamina of 150
    /// gives 0.5 and index 1, 120 gives 0.4 and index 2, and 60 gives 0.2 and index 3.
    /// </summary>
    public int GetAnimationIndex()
    {
        int index = 1;
        float rate = m_CurrentStamina / StaminaMax;
        if (rate < 0.25f)
        {
            index = 3;
        }
        else if (rate < 0.5f)
        {
            index = 2;
        }

        return index;
    }

    /// <summary>
    /// Per-physics-step controller: it turns the input phases into a jump, hover, stretch or fold,
    /// then sets horizontal speed and passes body height to the camera and x to the distance UI.
    /// </summary>
    public void MoveByPushUpdate()
    {
        bool isGround = IsGround();

        //歩きモードへ
        if (isGround && !m_IsExtend)
        {
            StartWalk();
        }

        // The count is not reset while a jump coroutine runs, even if the rays still find ground.
        if (!m_IsJumping && isGround)
        {
            m_JumpCount = 0;
        }

        // With the right hand held, the runner jumps if it is on ground with jumps left. In the
        // air only a Began phase hovers, so a held finger does not chain hovers.
        if (m_RightInput != TouchPhase.Ended && m_RightInput != TouchPhase.Canceled)   //タッチ中
        {
            //ジャンプ入力
            if (isGround && m_JumpCount < MultiJumpMax)   //足付きの場合はジャンプする
            {
                Jump();
            }
            else if (m_RightInput == TouchPhase.Began)    //跳ねてる時は手を離しつつ、ジャンプした場合にホバーできる
            {
                //ホバリング入力
                Hover();
            }
        }

        // Stretching needs a held left touch, ground under the scaffold, no fold in progress and
        // no boost.
        if (m_LeftInput != TouchPhase.Ended && m_LeftInput != TouchPhase.Canceled && !m_IsFolding)   //タッチ中
        {
            //足延ばし入力
            if (isGround && !m_IsBoost)    //足付きの場合は延ばす
            {
                Extend();
            }
        }

        // Letting go after a stretch (Ended) starts the fold once.
        if (m_LeftInput == TouchPhase.Ended && m_IsExtend)   //離した時
        {
            // A fold starts only when the scaffold is actually lowered; _FoldFeet clears
            // m_IsExtend at once, so one lift starts one fold.
            if (m_ScaffoledTrans.localPosition.y != 0)   //地形がフォールド状態じゃないとき
            {
                //足闇閉まう
                StartCoroutine(_FoldFeet());
            }
        }

        Singleton<BackgroundManager>.I.Move(Time.fixedDeltaTime);

        Vector2 velocity = m_RigidBody.velocity;

        // During boost the speed grows by BoostMoveSpeed per second, capped at BoostMoveSpeed. At
        // 60 with a 0.02 s step that adds 1.2 per step, so going from 30 to 60 takes 25 steps.
        // Outside boost the speed is set straight to MoveSpeed, which drops any leftover boost
        // speed at once.
        if (m_IsBoost)
        {
            velocity.x += BoostMoveSpeed * Time.fixedDeltaTime;
            velocity.x = Mathf.Clamp(velocity.x, 0, BoostMoveSpeed);
        }
        else
        {
            velocity.x = MoveSpeed;
            velocity.x = Mathf.Clamp(velocity.x, 0, MoveSpeed);
        }

        if (isGround)
        {
            velocity.y += 0.01f;
        }


        m_RigidBody.velocity = velocity;

        Singleton<CameraMove>.I.SetCharacterPositionY(m_CacheTrans.position.y);
        GameUIManager.I.SetDistance(m_CacheTrans.position.x);
    }

    //足を延ばす動作
    private void Extend()
    {
        // Blocks growing only when something is overhead and the finger moves up; shrinking is
        // not blocked.
        if (IsCeil() && m_InputDeltaPosition.y > 0) { return; }

        ShowFoot();
        m_IsExtend = true;
        m_RigidBody.isKinematic = true;
        var pos = m_ScaffoledTrans.localPosition;
        var diff = Mathf.Clamp(m_InputDeltaPosition.y, -10f, 10f) * ExtendSpeed * Time.fixedDeltaTime;
        diff = Mathf.Clamp(diff, -0.5f, 0.5f);
        // The body moves only when the scaffold was strictly between folded (0) and fully
        // stretched (-MaxExtension) before this step. The first step out of the folded position
        // therefore lowers only the scaffold.
        if (pos.y == -MaxExtension || pos.y == 0f)
        {
        }
        else
        {
            m_RigidBody.velocity = Vector3.zero;
            var tmpPos = m_CacheTrans.position;
            tmpPos.y += diff;
            m_CacheTrans.position = tmpPos;
        }
        // A positive diff (finger moving up) lowers the scaffold, and the clamp holds it within
        // -MaxExtension to 0.
        pos.y -= diff;
        pos.y = Mathf.Clamp(pos.y, -MaxExtension, 0f);
        m_ScaffoledTrans.localPosition = pos;
        // Back at 0 the legs are hidden and the walk sprite returns.
        if (pos.y == 0f)
        {
            m_Animator.Play("Walk" + GetAnimationIndex());
            HideFoot();
        }
        else
        {
            m_Animator.Play("Extend" + GetAnimationIndex());
            ShowFoot();
        }

        for (int i = 0; i < 2; i++)
        {
            var dimensions = feet[i].dimensions;
            // The sprite length changes by 32 times diff, so a diff of 0.5 adds 16, and it is held
            // between MinimumFootLength and 32 times MaxExtension.
            dimensions.y += diff * 32f;
            dimensions.y = Mathf.Clamp(dimensions.y, MinimumFootLength, MaxExtension * 32f);
            feet[i].dimensions = dimensions;
        }
        m_RigidBody.isKinematic = false;
    }

    /// <summary>足を畳む動作</summary>
    private IEnumerator _FoldFeet()
    {
        m_IsFolding = true;
        m_IsExtend = false;
        m_Scaffold.enabled = false;

        Singleton<SoundManager>.I.PlaySE("FOLD");

        while (true)
        {
            var pos = m_ScaffoledTrans.localPosition;
            pos.y += FoldingSpeed * Time.fixedDeltaTime;
            pos.y = Mathf.Clamp(pos.y, -MaxExtension, 0f);
            m_ScaffoledTrans.localPosition = pos;
            for (int i = 0; i < 2; i++)
            {
                var dimensions = feet[i].dimensions;
                dimensions.y -= FoldingSpeed * Time.fixedDeltaTime * 32f;
                dimensions.y = Mathf.Clamp(dimensions.y, MinimumFootLength, MaxExtension * 32f);

                feet[i].dimensions = dimensions;
            }
            yield return new WaitForFixedUpdate();

            // The value just written is tested after the yield, so the collider returns one
            // physics step after the scaffold reaches 0.
            if (pos.y == 0f)
            {
                break;
            }

        }
        m_IsFolding = false;
        m_Scaffold.enabled = true;
    }

    /// <summary>
    /// Casts three rays up, from the body center and one radius to each side, each two scaled radii
    /// long; any hit on the ground layers counts as a ceiling.
    /// </summary>
    public bool IsCeil()
    {
        var radius = m_BodyCollider.radius;
        float[] marginX = new[] { radius * -1f, 0f, radius };
        foreach (float margin in marginX)
        {
            var pos = new Vector2(m_CacheTrans.position.x + margin, m_CacheTrans.position.y);
            RaycastHit2D hit = Physics2D.Raycast(pos, new Vector2(0, 1), radius * m_CacheTrans.localScale.x * 2, GroundLayerMask);
            if (hit.collider != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>下に地形があるかどうか</summary>
    public bool IsGround()
    {
        // Casts three rays down from 0.1 above the scaffold, at its center and one radius to
        // either side, each 1.5 scaled radii long; the first hit returns true. Radius and scale
        // follow the current collider and body scale, which change during boost.
        float[] marginX = new []{ m_BodyCollider.radius, 0f, m_BodyCollider.radius * -1f };
        foreach (float margin in marginX)
        {
            var pos = new Vector2(m_ScaffoledTrans.position.x + margin, m_ScaffoledTrans.position.y + 0.1f);
            RaycastHit2D hit = Physics2D.Raycast(pos, new Vector2(0, -1), 1.5f * m_BodyCollider.radius * m_CacheTrans.localScale.x, GroundLayerMask);
            if (hit.collider != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Uses only the center ray of IsGround and returns its hit point, or Vector3.zero when that
    /// ray misses.
    /// </summary>
    public Vector3 GetGround()
    {
        var pos = new Vector2(m_ScaffoledTrans.position.x, m_ScaffoledTrans.position.y + 0.1f);
        RaycastHit2D hit = Physics2D.Raycast(pos, new Vector2(0, -1), 1.5f * m_BodyCollider.radius * m_CacheTrans.localScale.x, GroundLayerMask);
        if (hit.collider != null)
        {
            return hit.point;
        }
        return Vector3.zero;
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
    }

    public void OnCollisionStay2D(Collision2D collision)
    {
    }
    /// <summary>
    /// Dispatches on the touched object's name, checked in this order: Coin, Heart, Boost, then the
    /// exact name _Edge. Only after those does it check the Enemy layer, so a named item on that
    /// layer is handled as an item.
    /// </summary>
    public void OnTriggerEnterInBall(Collider2D collider)
    {
        string name = collider.gameObject.name;
        if (name.StartsWith("Coin"))
        {
            collider.GetComponent<Item>().ObtainedCoin();
            // The name must be Coin followed by an integer. Coin5 gives 5, plays COIN5 and adds 5
            // coins; any other remainder makes int.Parse throw.
            var coin = int.Parse(name.Replace("Coin", string.Empty));
            Singleton<SoundManager>.I.PlaySE("COIN" + coin);
            m_CurrentCoin += coin;
            GameUIManager.I.SetCoin(m_CurrentCoin);
        }
        else if(name.StartsWith("Heart"))   //ハートアイテム
        {
            // Heals a fifth of the maximum, which is 60 at StaminaMax 300; AddStamina caps the
            // result and ignores the heal during boost.
            AddStamina(0.2f * StaminaMax);
            collider.GetComponent<Item>().ShowText("Heal", m_CacheTrans.position);
            Singleton<SoundManager>.I.PlaySE("HEEL");
            Destroy(collider.gameObject);
        }
        else if(name.StartsWith("Boost"))   //ブーストアイテム
        {
            // Pickups during a boost are ignored entirely, so they neither count nor notify the
            // item.
            if (m_IsBoost) { return; }
            var item = collider.GetComponent<Item>();
            // The item receives the count before this pickup, 0, 1 or 2; the third pickup resets
            // the count and starts the boost.
            item.ObtainedBoost(m_CurrentBoost);
            m_CurrentBoost++;
            Singleton<SoundManager>.I.PlaySE("ITEM");
            if (m_CurrentBoost >= BOOST_COUNT)   //ブースト
            {
                item.ShowText("Boost", m_CacheTrans.position);
                m_CurrentBoost = 0;
                Boost();
            }
        }
        else if (name == "_Edge")   //背景移動用
        {
            int index = collider.transform.parent.GetComponent<MapChip>().StageIndex;
            Singleton<BackgroundManager>.I.SetIndex(index);
        }

        //敵
        else if (collider.gameObject.layer == LayerMask.NameToLayer("Enemy"))
        {
            // Damage is applied whether or not the enemy has a Worm component.
            var worm = collider.gameObject.GetComponent<Worm>();
            if (worm != null)
            {
                worm.Attack();
            }
            Damage();
        }
    }

    #region ブースト
    private void HideFoot()
    {
        foreach (var foot in feet)
        {
            foot.gameObject.SetActive(false);
        }
    }

    private void ShowFoot()
    {
        foreach (var foot in feet)
        {
            foot.gameObject.SetActive(true);
        }
    }
    /// <summary>ブーストする処理</summary>
    public void Boost()
    {
        // Repeats are refused while boosted; the flag is set inside _Boost, which runs
        // synchronously up to its first yield.
        if (m_IsBoost) { return; }
        Singleton<GooglePlayGameService>.GetInstance().UnlockAchievement("YOUR_ACHIEVEMENT_ID", 100.0f);
        HideFoot();
        StartCoroutine(_Boost());
    }
    /// <summary>ブーストする処理</summary>
    public IEnumerator _Boost()
    {
        m_IsBoost = true;
        Singleton<SoundManager>.I.PlaySE("BOOST");
        Singleton<EffectManager>.I.Flash();
        Singleton<EffectManager>.I.Boost();
        m_Animation.Stop();
        iTween.ScaleTo(gameObject, Vector3.one * BoostScale, 0.2f);
        BoostEffectParticle.gameObject.SetActive(true);
        gameObject.SetLayer(LayerMask.NameToLayer("PlayerBoost"));
        m_Animator.Play("Boost");
        m_BoostBodyCollider.enabled = true;
        m_NormalBodyCollider.enabled = false;
        // Repointing m_BodyCollider makes IsGround and IsCeil probe with the boost collider's
        // radius.
        m_BodyCollider = m_BoostBodyCollider;
        yield return new WaitForSeconds(BoostDuration);
        // A runner that died during the boost stays a corpse.
        if (m_IsDead) { yield break; }

        //ノーマルモードにもどる
        m_BoostBodyCollider.enabled = false;
        m_NormalBodyCollider.enabled = true;
        m_BodyCollider = m_NormalBodyCollider;
        iTween.ScaleTo(gameObject, Vector3.one * 1f, 0.2f);
        gameObject.SetLayer(LayerMask.NameToLayer("Game"));
        m_IsBoost = false;
        StartWalk();
        GameUIManager.I.DeleteBoostIcons();

        Singleton<EffectManager>.I.BoostFinish();
        Singleton<SoundManager>.I.PlaySE("NORMAL");
        m_Animator.Play("Walk" + GetAnimationIndex());
        m_IsDamage = true;
        BoostEffectParticle.gameObject.SetActive(false);
        m_Sprite.color = new Color(1f, 1f, 1f, 0.5f);
        yield return new WaitForSeconds(3f);
        m_Sprite.color = new Color(1f, 1f, 1f, 1f);
        m_IsDamage = false;
    }
    #endregion

    #region ダメージ
    public void Damage()
    {
        // Hits are ignored during boost, during a previous hit's cooldown and during the grace
        // period after a boost.
        if (m_IsDamage) { return; }
        if (m_IsBoost) { return; }
        StartCoroutine(_Damage());
    }

    /// <summary>
    /// Removes DamageRate of the maximum without clamping, which is 30 at 0.1 and 300. If stamina
    /// drops below zero, the next AddStamina in Update clamps it to 0, and CheckArrive then ends
    /// the run. m_IsDamage stays set for DamageDuration.
    /// </summary>
    public IEnumerator _Damage()
    {
        Singleton<SoundManager>.I.PlaySE("HIT");
        m_Sprite.color = new Color(1f, 1f, 1f, 0.5f);
        m_CurrentStamina -= StaminaMax * DamageRate;
        m_IsDamage = true;
        Singleton<CameraMove>.I.Shake();
        yield return new WaitForSeconds(DamageDuration);
        m_IsDamage = false;
        m_Sprite.color = new Color(1f, 1f, 1f, 1f);
    }

    /// <summary>
    /// Puts the object on the PlayerBoost layer for DamageIgnoreDuration with the body and scaffold
    /// colliders enabled, then returns it to the Game layer.
    /// </summary>
    public IEnumerator _DamageIgnoreCollision()
    {
        gameObject.SetLayer(LayerMask.NameToLayer("PlayerBoost"));
        m_BodyCollider.enabled = true;
        m_Scaffold.enabled = true;
        yield return new WaitForSeconds(DamageIgnoreDuration);
        gameObject.SetLayer(LayerMask.NameToLayer("Game"));
    }
    #endregion

    #region 死亡関連
    /// <summary>
    /// Ends the run when stamina is exactly 0 or the body falls below y = -15. Update calls
    /// AddStamina, which clamps into 0..StaminaMax, just before this, so the exact comparison
    /// catches exhaustion.
    /// </summary>
    public void CheckArrive()
    {
        if (App.State.CurrentStateNo != ApplicationManager.STATE.GAME) { return; }

        if (m_CurrentStamina == 0)   //スタミナがなくなったら
        {
            DiedAnimation();
            return;
        }
        if (m_CacheTrans.transform.position.y < -15)   //穴に落ちたら
        {
            DiedAnimation();
            return;
        }
    }

    public void DiedAnimation()
    {
        StartCoroutine(_DiedAnimation());
    }

    /// <summary>
    /// Stops play at once: m_IsDead stops Update's work and enabled = false stops FixedUpdate
    /// calls. The legs fold, and this coroutine keeps running because disabling a MonoBehaviour
    /// does not stop its coroutines.
    /// </summary>
    public IEnumerator _DiedAnimation()
    {
        m_IsDead = true;
        m_Animator.Play("Corpse");
        GameUIManager.I.gameObject.SetActive(false);
        foreach (var foot in feet)
        {
            foot.gameObject.SetActive(false);
        }
        this.gameObject.SetLayer(LayerMask.NameToLayer("PlayerBoost"));
        StartCoroutine(_FoldFeet());
        ParticleEffect.Stop();
        m_Animation.Stop();
        enabled = false;
        m_RigidBody.velocity = Vector3.zero;
        // Waits each physics step until the scaffold is folded and either ground is found or the
        // body is below -12. It then places the corpse, plays the death effects and freezes the
        // body; a second later the state changes to RESULT.
        while (true)
        {
            yield return new WaitForFixedUpdate();
            if (IsGround() || m_CacheTrans.position.y < -12f)
            {
                if (m_ScaffoledTrans.localPosition.y == 0)
                {
                    // The sprite snaps to the ground only when ground is found; after a fall below
                    // -12 it stays where it is.
                    if (IsGround())
                    {
                        m_Sprite.transform.position = GetGround() + Vector3.down * m_CorpseOffset;
                    }
                    m_Animator.Play("Corpse");
                    Singleton<EffectManager>.I.DeadEffect(null);
                    var deadEffect = Instantiate(DeadEffectPrefab, m_CacheTrans.position, Quaternion.identity) as GameObject;
                    deadEffect.transform.parent = m_CacheTrans;
                    m_RigidBody.isKinematic = true;
                    break;
                }
            }
        }
        yield return new WaitForSeconds(1.0f);
        App.State.Change(ApplicationManager.STATE.RESULT);
    }
    #endregion

    #region スタミナ関連
    /// <summary>
    /// Stamina is frozen during boost. The UI receives the used fraction, so 240 of 300 remaining
    /// sends 0.2. Returns the new value.
    /// </summary>
    public float AddStamina(float staminaAdd)
    {
        if (m_IsBoost) { return m_CurrentStamina; }
        m_CurrentStamina += staminaAdd;
        m_CurrentStamina = Mathf.Clamp(m_CurrentStamina, 0, StaminaMax);
        GameUIManager.I.SetStaminaRatio(1f - m_CurrentStamina / StaminaMax);
        return m_CurrentStamina;
    }
    public float GetCurrentStaminaRate()
    {
        return m_CurrentStamina / StaminaMax;
    }
    #endregion

    #region ジャンプ
    public void Jump()
    {
        // Refused while a jump is running or once MultiJumpMax jumps are counted; the count rises
        // here, before the coroutine starts.
        if (m_IsJumping) { return; }
        if (m_JumpCount >= MultiJumpMax) { return; }

        m_JumpCount++;

        StartCoroutine(_Jump());
    }

    /// <summary>
    /// Folds the legs and sets vertical speed to JumpVelocity every physics step for JumpTime,
    /// about 10 steps for 0.2 s at 0.02 s. Horizontal speed is kept, and m_IsJumping blocks new
    /// jumps and hovers meanwhile.
    /// </summary>
    public IEnumerator _Jump()
    {
        if (m_JumpCount > 1)
        {
            StartHover();
            m_Animation.CrossFade("Fly");
        }
        else
        {
            StartWalk();
            m_Animation.CrossFade("Fly");
        }
        StartCoroutine(_FoldFeet());
        Singleton<SoundManager>.I.PlaySE("LAND");
        m_IsJumping = true;
        float timer = Time.time;
        while (Time.time - timer < JumpTime)
        {
            m_RigidBody.velocity = new Vector2(m_RigidBody.velocity.x, JumpVelocity);
            yield return new WaitForFixedUpdate();
        }
        m_IsJumping = false;
    }

    public void Hover()
    {
        // Refused during a jump's push, so a hover never replaces the jump velocity mid-jump.
        if (m_IsJumping) { return; }

        StartCoroutine(_Hover());
        HideFoot();
    }

    /// <summary>
    /// Sets vertical speed once to HoverVelocity, unlike _Jump which reapplies it, and removes
    /// gravity for HoverTime. It then restores the gravity scale of 0.5 that Clear also uses.
    /// </summary>
    public IEnumerator _Hover()
    {
        StartCoroutine(_FoldFeet());
        if(!m_IsBoost)
        {
            StartHover();
            m_Animation.CrossFade("Hover");
        }
        
        m_IsHovering = true;
        float timer = Time.time;
        m_RigidBody.gravityScale = 0f;

        m_RigidBody.velocity = new Vector2(m_RigidBody.velocity.x, HoverVelocity);

        while (true)
        {
            if (Time.time - timer >= HoverTime)
            {
                break;
            }

            yield return new WaitForFixedUpdate();
        }
        m_RigidBody.gravityScale = 0.5f;
        m_IsHovering = false;
    }

    #endregion
}
