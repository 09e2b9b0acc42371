/*
 * Drives the player character's horizontal movement and its Spine animations. Start resolves every
 * clip against the skeleton, keeps the pipe spawn following spawnFollow, plays sounds on Spine
 * events and re-raises trigger events from the forward collider. Setup must run before Move,
 * because Move reads the cached transform, the settings and the manager. Each Move call integrates
 * speed, applies the limits and the movement gates, then lets AnimateMove choose clip sequences
 * for track 0 and the legs track. ExecuteAnim and IsAnimPlaying play those sequences without
 * restarting a clip that is already running or queued.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using UniRx;
using DarkTonic.MasterAudio;
using System;
using UnityToolbag;
namespace Brinonor.OilHunt2
{
    public class PlayerCatcher : MonoBehaviour
    {
        /// <summary>
        /// Track 0 carries the whole-body or upper-body clip. TRACK_LEGS carries the legs-only
        /// clips used when IsFaceDirection is false.
        /// </summary>
        public const int TRACK_LEGS = 1;
        public const int TRACK_FATTEN = 2;

        /// <summary>
        /// Spine event names that HandleAnimationEvent compares against.
        /// </summary>
        public const string EVT_FOOTSTEPS = "footsteps";
        public const string EVT_SOUNDS = "sounds";

        /// <summary>
        /// Each field here is passed to FillData in Start through an explicit list, so a new field
        /// needs adding to that list as well.
        /// </summary>
        [Serializable]
        public struct AnimList
        {
            public SpineExtensions.SpineAnim idle;
            public SpineExtensions.SpineAnim idleNoPipe;

            public SpineExtensions.SpineAnim pipeExpand;
            public SpineExtensions.SpineAnim pipeDrop;

            public SpineExtensions.SpineAnim loseStart;
            public SpineExtensions.SpineAnim loseLoop;

            public SpineExtensions.SpineAnim exhausted;
            public SpineExtensions.SpineAnim exhaustedLoop;

            public SpineExtensions.SpineAnim mouthOpen;
            public SpineExtensions.SpineAnim mouthOpenLoop;
            public SpineExtensions.SpineAnim mouthClose;

            public SpineExtensions.SpineAnim run;
            public SpineExtensions.SpineAnim runSlow;

            public SpineExtensions.SpineAnim runLegsForward;
            public SpineExtensions.SpineAnim runLegsBackward;

            public SpineExtensions.SpineAnim runAim;
            public SpineExtensions.SpineAnim runAimBackward;

            public SpineExtensions.SpineAnim walk;
            public SpineExtensions.SpineAnim walkLegsForward;
            public SpineExtensions.SpineAnim walkLegsBackward;

            public SpineExtensions.SpineAnim legsStop;

            public SpineExtensions.SpineAnim exhaustedUpper;
            public SpineExtensions.SpineAnim exhaustedForward;
            public SpineExtensions.SpineAnim exhaustedBackward;

            public SpineExtensions.SpineAnim fatten;

            public SpineExtensions.SpineAnim brakeRun;
            public SpineExtensions.SpineAnim brakeForward;
            public SpineExtensions.SpineAnim brakeBackward;

            public SpineExtensions.SpineAnim balloonHang;
            public SpineExtensions.SpineAnim balloonJump;
            public SpineExtensions.SpineAnim balloonDismount;

            public SpineExtensions.SpineAnim beachHappy;
            public SpineExtensions.SpineAnim beachHappy2;
            public SpineExtensions.SpineAnim beachSad;

            public SpineExtensions.SpineAnim grabHose;
            public SpineExtensions.SpineAnim oilDepositIntro;
            public SpineExtensions.SpineAnim oilDeposit;
        }

        [SerializeField]
        [Range(0.1f, 1f)]
        protected float targetRatio = 0.5f;
        [SerializeField]
        protected CircleCollider2D target;
        [SerializeField]
        protected CollisionHelper targetActual;
        [SerializeField]
        [Tooltip("Speed above this is considered moving by animation system")]
        protected float animIsMoveSpeed = 0.1f;
        [SerializeField]
        protected PointEffector2D effector;
        [SerializeField]
        protected Vector2 targetOffset;
        [SerializeField]
        protected Transform pipeSpawn;
        [SerializeField]
        protected Transform spawnFollow;
        [SerializeField]
        protected SkeletonAnimation spineSprite;
        [SerializeField]
        [SortingLayer]
        protected int legLayer;
        [SerializeField]
        protected MeshRenderer[] legRenderers;
        /// <summary>
        /// Braking can only begin once at least this many seconds have passed since the manager's
        /// TouchLastTime.
        /// </summary>
        [SerializeField]
        protected float brakeWaitTime = 0.1f;
        /// <summary>
        /// When true, braking plays runSlow and then brakeRun; otherwise it plays brakeRun alone.
        /// </summary>
        [SerializeField]
        protected bool brakeWithSlowAnim = true;

        [Header("Animations")]
        public AnimList anims;

        [SerializeField]
        [Header("Sounds")]
        [DarkTonic.MasterAudio.SoundGroup]
        protected string soundFootstep;

        private bool isAiming;

        public event Action<Collider2D> OnTrigger;
        public event Action<Collider2D> OnTriggerStay;
        public event Action<Collider2D> OnTriggerExit;

        /// <summary>
        /// The transform is cached in Setup; Move uses it directly.
        /// </summary>
        private Transform T;
        private GameSettings settings;
        private GameManagerBase manager;
        private float animTimeScale;

        public float MinMoveSpeed { get { return animIsMoveSpeed; } }

        /// <summary>
        /// Gets the point effector on the head.
        /// </summary>
        /// <value>Point effector.</value>
        public PointEffector2D Effector { get { return effector; } }

        /// <summary>
        /// Gets the spine sprite.
        /// </summary>
        /// <value>The spine sprite.</value>
        public SkeletonAnimation SpineSprite { get { return spineSprite; } }

        /// <summary>
        /// Gets the spawn point for the pipe.
        /// </summary>
        /// <value>The spawn point.</value>
        public Transform PipeSpawn { get { return pipeSpawn; } }

        /// <summary>
        /// Gets the transform to copy the position of the pipe from.
        /// </summary>
        /// <value>The pipe follow.</value>
        public Transform PipeFollow { get { return spawnFollow; } }

        /// <summary>
        /// Gets the offset between the main body and the pipe. Stored in local coordinates, with 0 rotation
        /// so use WorldOffset to convert it to world space.
        /// Used for distance measurements between the pipe and collectables.
        /// </summary>
        /// <value>The offset.</value>
        public Vector3 PipeOffset { get; protected set; }

        /// <summary>
        /// Set the model to flip its x axis.
        /// </summary>
        public bool FlipX
        {
            get
            {
                return spineSprite.skeleton.FlipX;
            }
            set
            {
                spineSprite.skeleton.FlipX = value;
            }
        }

        /// <summary>
        /// Changing the aim state sets ForceAnimRefresh, so the next AnimateMove re-picks run
        /// versus runAim and idle versus idleNoPipe.
        /// </summary>
        public bool IsAiming
        {
            get
            {
                return isAiming;
            }

            set
            {
                if (value != isAiming)
                {
                    ForceAnimRefresh = true;
                }
                isAiming = value;
            }
        }

        public float TargetRatio { get { return targetRatio; } }

        public Vector2 TargetOffset { get { return targetOffset; } }

        /// <summary>
        /// Adds the collider's offset directly to the world position, without applying the
        /// transform's rotation or scale.
        /// </summary>
        public Vector3 TargetCenter { get { return transform.position + new Vector3(target.offset.x, target.offset.y, 0); } }

        public float TargetRadius { get { return target.radius; } }

        /// <summary>
        /// All three movement gates start open. PipeOffset is taken from the starting positions
        /// with z flattened to zero.
        /// </summary>
        void Start()
        {
            CanMove = true;
            CanMoveForward = true;
            CanMoveBackward = true;
            var poffset = PipeSpawn.position - transform.position;
            poffset.z = 0;
            PipeOffset = poffset;
            // The pipe spawn copies the follow transform's position and rotation. Because only
            // position changes are observed, a rotation change alone is not copied until the
            // position also moves.
            spawnFollow.ObserveEveryValueChanged(t => t.position)
                .TakeUntilDestroy(this)
                .Subscribe(tPos =>
                {
                    pipeSpawn.position = tPos;
                    pipeSpawn.rotation = spawnFollow.rotation;
                });

            SpineExtensions.SpineAnim[] list = {
                anims.idle,
                anims.idleNoPipe,
                anims.pipeExpand,
                anims.pipeDrop,
                anims.loseStart,
                anims.loseLoop,
                anims.exhausted,
                anims.exhaustedLoop,
                anims.mouthOpen,
                anims.mouthOpenLoop,
                anims.mouthClose,
                anims.run,
                anims.runSlow,
                anims.runLegsForward,
                anims.runLegsBackward,
                anims.runAim,
                anims.runAimBackward,
                anims.walk,
                anims.walkLegsForward,
                anims.walkLegsBackward,
                anims.legsStop,
                anims.exhaustedUpper,
                anims.exhaustedForward,
                anims.exhaustedBackward,
                anims.fatten,
                anims.brakeRun,
                anims.brakeForward,
                anims.brakeBackward,
                anims.balloonHang,
                anims.balloonJump,
                anims.balloonDismount,
                anims.beachHappy,
                anims.beachHappy2,
                anims.beachSad,
                anims.grabHose,
                anims.oilDepositIntro,
                anims.oilDeposit
            };

            // Resolves each configured clip against this skeleton's data before any of them is
            // played.
            foreach (var anim in list)
            {
                anim.FillData(spineSprite.skeleton.Data);
            }

            // Both this handler and the trigger forwarders are removed again in OnDestroy.
            spineSprite.AnimationState.Event += HandleAnimationEvent;

            if (targetActual != null)
            {
                targetActual.OnTrigger += HandleForwardTrigger;
                targetActual.OnTriggerStay += HandleForwardTriggerStay;
                targetActual.OnTriggerExit += HandleForwardExit;
            }
        }

        void OnDestroy()
        {
            spineSprite.AnimationState.Event -= HandleAnimationEvent;

            if (targetActual != null)
            {
                targetActual.OnTrigger -= HandleForwardTrigger;
                targetActual.OnTriggerStay -= HandleForwardTriggerStay;
                targetActual.OnTriggerExit -= HandleForwardExit;
            }
        }

        public Vector2 BoundsMin { get; protected set; }

        public Vector2 BoundsMax { get; protected set; }

        /// <summary>
        /// Takes the union of every child MeshRenderer's world bounds, stored relative to this
        /// transform. For example, renderers spanning x from 2 to 5 with the transform at x 3 give
        /// BoundsMin.x -1 and BoundsMax.x 2. With no renderers, the float extremes remain (minus
        /// the position).
        /// </summary>
        public void BuildBounds()
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue);
            Vector3 max = new Vector3(float.MinValue, float.MinValue);   
            var renderer = GetComponentsInChildren<MeshRenderer>();
            foreach (var r in renderer)
            {
                var b = r.bounds;
                min = Vector3.Min(b.min, min);
                max = Vector3.Max(b.max, max);
            }
            var pos = transform.position;
            max -= pos;
            min -= pos;
            BoundsMax = max;
            BoundsMin = min;
        }

        /// <summary>
        /// Gets a random happy animation.
        /// </summary>
        /// <value>The random happy.</value>
        public SpineExtensions.SpineAnim RandomHappy
        {
            get
            {
                // The integer Range excludes its upper bound, so this returns 0 or 1 and each clip
                // is chosen half the time.
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    return anims.beachHappy;
                } else
                {
                    return anims.beachHappy2;
                }
            }
        }

        /// <summary>
        /// The two checks are independent. A "sounds" event plays the sound group named in the
        /// event's string payload.
        /// </summary>
        private void HandleAnimationEvent(TrackEntry trackEntry, Spine.Event evt)
        {
            if (evt.Data.Name.Equals(EVT_FOOTSTEPS))
            {
                MasterAudio.PlaySound(soundFootstep);
            }
            if (evt.Data.Name.Equals(EVT_SOUNDS))
            {
                MasterAudio.PlaySound(evt.String);
            }
        }

        /// <summary>
        /// Called by the manager before movement starts. It rebuilds the bounds from the current
        /// renderers and resets speed and animation flags to their defaults.
        /// </summary>
        public void Setup(GameManagerBase manager)
        {
            this.manager = manager;
            BuildBounds();

            T = transform;
            settings = GameSettings.Instance;
            MoveSpeed = 0f;
            IsAnimateMove = true;
            IsAnimateUpperBody = true;
            IsFaceDirection = true;
            ForceAnimRefresh = false;
            AnimTimeScale = 1f;
        }

        public void SetLegLayers()
        {
            foreach (var l in legRenderers)
            {
                l.sortingLayerID = legLayer;
            }
        }

        /// <summary>
        /// Can the players move. Overwrites other settings.
        /// </summary>
        /// <value><c>true</c> if this instance can move; otherwise, <c>false</c>.</value>
        public bool CanMove { get; set; }

        /// <summary>
        /// Can this player move forward.
        /// </summary>
        /// <value><c>true</c> if this instance can move forward; otherwise, <c>false</c>.</value>
        public bool CanMoveForward { get; set; }

        /// <summary>
        /// Can this player move backward.
        /// </summary>
        /// <value><c>true</c> if this instance can move backward; otherwise, <c>false</c>.</value>
        public bool CanMoveBackward { get; set; }

        /// <summary>
        /// x is the lowest and y the highest world x the character may reach. Left at the default
        /// (0,0), Move pins the position at x 0.
        /// </summary>
        public Vector2 MoveLimits { get; set; }

        public float MoveSpeed { get; set; }

        /// <summary>
        /// The value is applied to the current legs entry every time, but to track 0 only while
        /// IsAnimateUpperBody is true. Only current entries are changed, not queued ones.
        /// </summary>
        public float AnimTimeScale
        {
            get
            {
                return animTimeScale;
            }
            set
            {
                animTimeScale = value;
                if (spineSprite.state != null)
                {
                    var track = SpineSprite.state.GetCurrent(0);
                    var leg = SpineSprite.state.GetCurrent(TRACK_LEGS);
                    if (leg != null)
                    {
                        leg.TimeScale = value;
                    }
                    if (track != null && IsAnimateUpperBody)
                    {
                        track.TimeScale = value;
                    }
                }
            }
        }

        public bool IsAnimateMove { get; set; }

        public bool IsAnimateUpperBody { get; set; }

        public bool IsFaceDirection { get; set; }

        public bool ForceAnimRefresh { get; set; }

        public bool IsBraking { get; protected set; }

        /// <summary>
        /// Example: with MoveSpeed 2, inputSpeed 10, multiplier 0.5, a delta time of 0.1 and a
        /// moveSpeed setting of 4, the input is 5 and the speed change is 0.5. The new speed of 2.5
        /// is capped at 4 × 0.5 = 2, so the character moves 0.2. When stopping, the multiplier is
        /// ignored and brakeSpeed is the cap.
        /// </summary>
        public Vector3 Move(float inputSpeed, float multiplier, bool isStopping)
        {
            var input = inputSpeed * (isStopping ? 1f : multiplier);
            var inputMove = input * Time.deltaTime;

            var newX = MoveSpeed + inputMove;
            var maxSpeed = isStopping ? settings.movement.brakeSpeed : settings.movement.moveSpeed;
            if (!isStopping)
            {
                maxSpeed *= multiplier;
            }
            newX = Mathf.Clamp(newX, -maxSpeed, maxSpeed);
            // Stopping never reverses direction. For example, a speed of 0.3 pushed to -0.2 ends
            // at 0.
            if (isStopping)
            {
                if (MoveSpeed > 0 && newX < 0)
                {
                    newX = 0;
                }
                if (MoveSpeed < 0 && newX > 0)
                {
                    newX = 0;
                }
            }
            if (Mathf.Abs(newX) <= animIsMoveSpeed)
            {
                newX = 0;
            }

            var oldSpeed = MoveSpeed;
            MoveSpeed = newX;

            var move = new Vector3(MoveSpeed, 0, 0);
            move *= Time.deltaTime;

            if (float.IsNaN(move.x))
            {
                move.x = 0;
            }

            // The target x is clamped to MoveLimits before the gates are checked. If a gate blocks
            // the resulting direction, or CanMove is false, the character stays put.
            Vector3 currentPos = T.position + move;
            currentPos.x = Mathf.Clamp(currentPos.x, MoveLimits.x, MoveLimits.y);
            if ((!CanMoveForward && currentPos.x > T.position.x) ||
                (!CanMoveBackward && currentPos.x < T.position.x) || !CanMove)
            {
                // Speed is zeroed only when the velocity itself points into a blocked direction,
                // or CanMove is false. ForceAnimRefresh is then set only if the character was
                // moving, so the idle pose gets applied.
                if ((!CanMoveBackward && MoveSpeed < 0f) ||
                    (!CanMoveForward && MoveSpeed > 0f) || !CanMove)
                {
                    MoveSpeed = 0;
                    inputMove = 0;
                    ForceAnimRefresh = Mathf.Abs(oldSpeed) > 0;
                }
                currentPos = T.position;
            }

            // The returned value is the displacement actually applied, which is zero when the
            // character is blocked or already at a limit.
            move = currentPos - T.position;
            T.position = currentPos;

            if (IsAnimateMove)
            {
                // inputMove carries the sign of the input, which AnimateMove uses to detect
                // braking. It is zero when movement was blocked.
                AnimateMove(oldSpeed, inputMove);
            }

            return move;
        }

        /// <summary>
        /// Replaces track 0 with a looping idleNoPipe, run or runSlow clip chosen by speed. There
        /// is no already-playing check.
        /// </summary>
        public TrackEntry RefreshTopAnim()
        {
            SpineExtensions.SpineAnim animation = anims.idleNoPipe;
            var moveSpeed = Math.Abs(MoveSpeed);
            var isMoving = moveSpeed > animIsMoveSpeed;
            if (isMoving)
            {
                animation = moveSpeed > settings.movement.slowRunSpeed ? anims.run : anims.runSlow;
            }
            return SetAnim(0, animation, true);
        }

        /// <summary>
        /// Compares the old and new speed states and rebuilds clips only when one of them changes.
        /// Braking starts when the input opposes the old velocity, brakeWaitTime has passed since
        /// the last touch, and the speed is above slowRunSpeed.
        /// </summary>
        private void AnimateMove(float oldSpeed, float inputSpeed)
        {
            var absMoveSpeed = Mathf.Abs(MoveSpeed);

            var isMoving = absMoveSpeed > animIsMoveSpeed;
            var wasMoving = Mathf.Abs(oldSpeed) > animIsMoveSpeed;
            var isMovingForward = isMoving && MoveSpeed > 0;
            var wasMovingForward = wasMoving && oldSpeed > 0;
            var isMoveSlow = isMoving && absMoveSpeed < settings.movement.slowRunSpeed;
            var wasMoveSlow = wasMoving && Mathf.Abs(oldSpeed) < settings.movement.slowRunSpeed;
            var braking = wasMoving && isMoving &&
                ((inputSpeed < 0) != (oldSpeed < 0)) &&
                Time.time >= (manager.TouchLastTime + brakeWaitTime) &&
                absMoveSpeed > settings.movement.slowRunSpeed;
            var stoppedBraking = IsBraking && (manager.IsTouching || !isMoving);
            var topAnimChange =
                wasMoving != isMoving ||
                    wasMovingForward != isMovingForward ||
                    wasMoveSlow != isMoveSlow ||
                    braking ||
                    stoppedBraking ||
                    ForceAnimRefresh;

            // The speed ratio is mapped between the minimum and maximum anim speeds; Mathf.Lerp
            // clamps that ratio to 0–1. For example, speed 2 with moveSpeed 4, min 0.8 and max 1.2
            // gives 1.0. Idle plays at 1.
            var animTime = 1f;
            if (isMoving)
            {
                animTime = absMoveSpeed / settings.movement.moveSpeed;
                animTime = Mathf.Lerp(settings.movement.minimumAnimSpeed, settings.movement.maximumAnimSpeed, animTime);
            }

            // The time scale is updated on every call, even when no clip changes.
            AnimTimeScale = animTime;

            TrackEntry current = null;
            TrackEntry currentLegs = null;
            if (spineSprite.state != null)
            {
                current = SpineSprite.state.GetCurrent(0);
                currentLegs = SpineSprite.state.GetCurrent(TRACK_LEGS);
            }

            // IsBraking stays latched until touching resumes or the character stops.
            if (braking)
            {
                IsBraking = true;
            }
            if (stoppedBraking)
            {
                IsBraking = false;
            }
            if (!topAnimChange)
            {
                return;
            }
            if (IsFaceDirection && isMoving)
            {
                // FlipX true means facing toward negative x; it flips only when the current facing
                // disagrees with the movement direction.
                if (spineSprite.skeleton.FlipX == isMovingForward)
                {
                    spineSprite.skeleton.FlipX = !isMovingForward;
                }
            }

            // These defaults are used when the character is not moving.
            SpineExtensions.SpineAnim[] baseSequence = { isAiming ? anims.idle : anims.idleNoPipe };
            SpineExtensions.SpineAnim[] legSequence = { anims.legsStop };
            bool useAdd = false;

            if (isMoving)
            {
                if (IsFaceDirection)
                {
                    // A brake is needed when there is no touch, or when the input opposes the
                    // current speed.
                    var needBrake = !manager.IsTouching;
                    if (!needBrake && !stoppedBraking)
                    {
                        var movementDirection = inputSpeed > 0;
                        needBrake = !(movementDirection == (MoveSpeed > 0));
                    }
                    if (((needBrake && braking) || IsBraking))
                    {
                        baseSequence = brakeWithSlowAnim ?
                            new SpineExtensions.SpineAnim[] { anims.runSlow, anims.brakeRun } :
                            new SpineExtensions.SpineAnim[] { anims.brakeRun };
                    } else
                    {
                        var moveAnim = this.IsAiming ? anims.runAim : anims.run;
                        if (absMoveSpeed < settings.movement.slowRunSpeed)
                        {
                            moveAnim = anims.runSlow;
                        }
                        baseSequence = new SpineExtensions.SpineAnim[] { moveAnim };
                        // When the character crosses the slow-run threshold while already moving,
                        // the new clip is queued rather than cutting the current one.
                        useAdd = wasMoving && wasMoveSlow != isMoveSlow && !stoppedBraking;
                    }
                } else
                {
                    // Without face-direction mode, only the legs track changes with movement.
                    // Forward and backward clips are swapped by FlipX, so they match the screen
                    // direction of the input. Track 0 gets the idle sequence, and only if
                    // IsAnimateUpperBody is true.
                    if (braking || IsBraking)
                    {
                        if (inputSpeed < 0)
                        {
                            legSequence = new SpineExtensions.SpineAnim[] { spineSprite.skeleton.FlipX ? anims.brakeForward : anims.brakeBackward };
                        } else
                        {
                            legSequence = new SpineExtensions.SpineAnim[] { spineSprite.skeleton.FlipX ? anims.brakeBackward : anims.brakeForward };
                        }
                    } else if (inputSpeed < 0)
                    {
                        legSequence = new SpineExtensions.SpineAnim[] {
                            spineSprite.skeleton.FlipX ? anims.runLegsForward : anims.runLegsBackward
                        };
                    } else
                    {
                        legSequence = new SpineExtensions.SpineAnim[] {
                            spineSprite.skeleton.FlipX ? anims.runLegsBackward : anims.runLegsForward
                        };
                    }
                }
            }
            if (topAnimChange)
            {
                if (IsFaceDirection)
                {
                    // Emptying the legs track keeps a leftover legs clip from overriding the
                    // whole-body clip on track 0.
                    spineSprite.AnimationState.ClearTrack(TRACK_LEGS);
                    spineSprite.AnimationState.SetEmptyAnimation(TRACK_LEGS, 0f);
                    ExecuteAnim(0, baseSequence, true, useAdd, current);
                } else
                {
                    ExecuteAnim(TRACK_LEGS, legSequence, true, false, currentLegs);
                    if (IsAnimateUpperBody)
                    {
                        ExecuteAnim(0, baseSequence, true, false, current);
                    }
                }
            }
            if (ForceAnimRefresh)
            {
                ForceAnimRefresh = false;
            }
        }

        /// <summary>
        /// Each forwarder re-raises the forward collider's trigger events to this component's own
        /// subscribers.
        /// </summary>
        private void HandleForwardTrigger(Collider2D passCollider)
        {
            if (OnTrigger != null)
            {
                OnTrigger(passCollider);
            }
        }

        private void HandleForwardTriggerStay(Collider2D passCollider)
        {
            if (OnTriggerStay != null)
            {
                OnTriggerStay(passCollider);
            }
        }

        private void HandleForwardExit(Collider2D passCollider)
        {
            if (OnTriggerExit != null)
            {
                OnTriggerExit(passCollider);
            }
        }

        public TrackEntry SetAnim(int trackIndex, SpineExtensions.SpineAnim anim, bool loop)
        {
            return anim.SetAnim(trackIndex, spineSprite, loop);
        }

        public TrackEntry AddAnim(int trackIndex, SpineExtensions.SpineAnim anim, bool loop, float delay = 0)
        {
            return anim.AddAnim(trackIndex, spineSprite, loop, delay);
        }

        /// <summary>
        /// The first clip is set, or appended when useAdd is true; the rest are queued with no
        /// delay. Only the last clip loops. With check set, the call does nothing if the last clip
        /// is already current or queued, and the sequence must not be empty.
        /// </summary>
        public void ExecuteAnim(int trackIndex, SpineExtensions.SpineAnim[] animSequence, bool check = false, bool useAdd = false, TrackEntry track = null)
        {
            if (track == null)
            {
                track = spineSprite.AnimationState.GetCurrent(trackIndex);
            }
            if (check)
            {
                var lastAnim = animSequence[animSequence.Length - 1];
                //return early if already playing or queued at the end of sequence
                if (IsAnimPlaying(trackIndex, lastAnim, track))
                {
                    return;
                }
            }
            int i = -1;
            foreach (var anim in animSequence)
            {
                ++i;
                var isLast = (animSequence.Length - 1) == i;
                if (i == 0)
                {
                    if (useAdd)
                    {
                        anim.AddAnim(trackIndex, spineSprite, isLast, 0);
                    } else
                    {
                        anim.SetAnim(trackIndex, spineSprite, isLast);
                    }
                } else
                {
                    AddAnim(trackIndex, anim, isLast, 0);
                }
            }
        }

        /// <summary>
        /// Walks from the given or current entry along its Next chain and matches by animation
        /// name, so queued clips count as playing.
        /// </summary>
        public bool IsAnimPlaying(int trackIndex, SpineExtensions.SpineAnim anim, TrackEntry track = null)
        {
            if (track == null)
            {
                track = spineSprite.AnimationState.GetCurrent(trackIndex);
            }
            for (var entry = track; entry != null; entry = entry.Next)
            {
                var a = entry.Animation;
                if (a != null &&
                    a.Name.Equals(anim.spineAnim.Name))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
