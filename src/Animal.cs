/*
 * Runs a wandering animal in the voxel world through a fluent behaviour tree built from three task
 * objects for interact, idle and walk, each exposing Begin, Runing and End steps. Start wires the
 * click handler, creates three trigger boxes around the body and builds the tree. Update ticks the
 * tree every frame and, whenever it returns anything but Running, re-seeds the idle time and walk
 * target through BuildTree. The trigger boxes fill FrontDetect and JumpDetect, which WalkTask
 * reads and Update clears at the end of the frame. Update also releases the animal to the pool
 * when its chunk lookup throws or it moves past the player's cull distance, and starts a coroutine
 * that puts it back on top of the terrain after a fall below y -10.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FluentBehaviourTree;
using UnityEngine;
using Voxel.Math;
using Voxel.World;

using Random = UnityEngine.Random;
using Quaternion = UnityEngine.Quaternion;

[RequireComponent(typeof(AudioSource))]
public class Animal : Creature
{
    /// <summary>
    /// By default every phase succeeds at once, so a subclass that doesn't override a phase lets
    /// the sequence pass straight through it.
    /// </summary>
    [System.Serializable]
    public class AiTask
    {
        /// <summary>
        /// This is null until BuildTree assigns it, and the Reset overrides read Animal.transform,
        /// so BuildTree has to set it before calling Reset.
        /// </summary>
        internal Animal Animal;
        
        public virtual void Reset()
        {
            
        }
        
        /// <summary>
        /// Each phase is bound as a Do node. Running holds the tree on that step, Success moves to
        /// the next step, and Failure ends the enclosing sequence.
        /// </summary>
        public virtual BehaviourTreeStatus Begin(TimeData t)
        {
            return BehaviourTreeStatus.Success;
        }
        public virtual BehaviourTreeStatus Runing(TimeData t)
        {
            return BehaviourTreeStatus.Success;
        }
        public virtual BehaviourTreeStatus End(TimeData t)
        {
            return BehaviourTreeStatus.Success;
        }

        public virtual void Cancel()
        {
            
        }
    }
    [System.Serializable]
    public class IdleTask : AiTask
    {
        public AnimationClip Anim;
        public LayerMask Mask;
        /// <summary>
        /// Remaining idle seconds. Reset draws this from TimeRange and Runing counts it down.
        /// </summary>
        private float time = 3f;
        public Vector3 LookDirect;
        /// <summary>
        /// These rates are thresholds compared with Random.value on each running frame. At 0.98 a
        /// new heading is picked on about 2% of frames, at 0.76 the scan for others runs on about
        /// 24%, and at 0.999 the sound plays on about 0.1%.
        /// </summary>
        public float changeLookRate = 0.98f;
        public float lookAtOtherRate = 0.76f;
        public float playSound = 0.999f;

        public float RotSpeed = 8f;
        
        public Transform Target;

        public Vector2  TimeRange = new Vector2(1.6f, 5.5f);

        public override void Reset()
        {
            time = Random.Range(TimeRange.x, TimeRange.y);
            // Idling starts toward the current facing, so it begins without a turn.
            LookDirect = Animal.transform.forward;
        }

        public override void Cancel()
        {
            // With no time left, the next Runing call returns Success and idling ends.
            time = 0;
        }

        public override BehaviourTreeStatus Begin(TimeData t)
        {
            Animal.GetComponent<Animation>().wrapMode = WrapMode.Loop;
            Animal.GetComponent<Animation>().CrossFade(Anim.name);
            return BehaviourTreeStatus.Success;
        }

        public override BehaviourTreeStatus Runing(TimeData t)
        {
            time -= t.deltaTime;
            if (time > 0)
            {
                // Target is cleared every frame, so it is set only on frames where a scan runs and
                // finds something. On other frames LookDirect keeps its last value unless a random
                // heading replaces it.
                Target = null;
                if (Random.value > playSound && Animal.Sound != null)
                {
                    Animal.GetComponent<AudioSource>().Play();
                }

                if (Random.value > lookAtOtherRate)
                {
                    // This takes the first collider within 5 units on the Mask layers whose
                    // transform is not the animal's own.
                    var set =
                        Physics.OverlapSphere(Animal.transform.position, 5f, Mask.value);
                    for (var i = 0; i < set.Length; i++)
                    {
                        if (set[i].transform != Animal.transform)
                        {
                            Target = set[i].transform;
                            break;
                        }
                    }
                    
                }
                if(!Target)
                {
                    if (Random.value > changeLookRate)
                    {
                        var eular = Animal.transform.eulerAngles.y;
                        // This picks a new yaw within ±60° of the current one. For example, a yaw
                        // of 90 gives a value between 30 and 150.
                        eular += Random.Range(-60f, 60f);
                        var targetRot = Quaternion.Euler(0, eular, 0);
                        LookDirect = targetRot.GetForwardVector();
                    }
                }
                else
                {
                    LookDirect = Target.position - Animal.transform.position;
                }
                
                // Flattening limits turning to the vertical axis. The zero check skips a direction
                // that LookRotation cannot turn into a heading.
                LookDirect.y = 0;
                if (LookDirect != Vector3.zero)
                {
                    var targetRot = Quaternion.LookRotation(LookDirect);
                    // Time.deltaTime has the same value Update passes in t. With RotSpeed 8 and
                    // about 0.016 s per frame, each frame covers roughly 13% of the remaining
                    // angle.
                    Animal.transform.rotation =
                        Quaternion.Slerp(Animal.transform.rotation, targetRot, RotSpeed * Time.deltaTime);
                }
                return BehaviourTreeStatus.Running;
            }
            
            return BehaviourTreeStatus.Success;
        }
        public override BehaviourTreeStatus End(TimeData t)
        {
            Animal.GetComponent<Animation>().Stop(Anim.name);
            return BehaviourTreeStatus.Success;
        }
    }
    [System.Serializable]
    public class WalkTask : AiTask
    {
        public AnimationClip Anim;
        
        public float Speed;
        public float JumpSpeed = 0.2f;

        public float RotSpeed = 0.2f;
        /// <summary>
        /// This is a world point at the animal's height. Reset picks it, and Cancel sets it to the
        /// current position so the walk ends immediately.
        /// </summary>
        public Vector3 Target;

        public override void Cancel()
        {
            Target = Animal.transform.position;
        }

        public override void Reset()
        {
            // Random.Range with int arguments excludes the upper bound, so each horizontal offset
            // is one of -1.5, -0.5, 0.5 or 1.5 around the found point.
            Target = global::Animal.FindTargetInView(Animal.collider, 4f);
            Target = (Vector3)Target.ObjectToWorld() + new Vector3(Random.Range(-2, 2) + 0.5f, 0.5f,
                Random.Range(-2, 2) + 0.5f);
            // Matching the animal's height keeps the later distance checks horizontal.
            Target.y = Animal.transform.position.y;
        }

        public override BehaviourTreeStatus Begin(TimeData t)
        {
            Animal.GetComponent<Animation>().wrapMode = WrapMode.Loop;
            Animal.GetComponent<Animation>().CrossFade(Anim.name);
            var dir =  Target - Animal.transform.position;
            dir.y = 0;
            // A partial slerp is applied on each Begin tick until the facing check below passes.
            if ((dir).magnitude > 0.01f)
            {
                dir = dir.normalized;
                var targetRot = Quaternion.LookRotation(dir);
                Animal.transform.rotation =
                    Quaternion.Slerp(Animal.transform.rotation, targetRot, RotSpeed * Time.deltaTime);
            }
                

            // Begin stays Running while the animal turns, so walking starts only once it roughly
            // faces the target or already stands on it.
            if (dir.magnitude <= 0.01f || Vector3.Distance(Animal.transform.forward, dir) < 0.1f)
            {
                return BehaviourTreeStatus.Success;
            }
            return BehaviourTreeStatus.Running;
        }

        public override BehaviourTreeStatus Runing(TimeData t)
        {
            // The height is re-flattened every frame, because the animal may have hopped up since
            // Reset.
            Target.y = Animal.transform.position.y;
            Debug.DrawLine(Animal.transform.position, Target, Color.cyan);
            var jumpForce = Vector3.zero;

            // Something inside the front box alone counts as a one-block step to hop. If the box
            // one unit up and forward is also occupied, the obstacle is too tall, so the walk is
            // cancelled and fails.
            if (Animal.FrontDetect.Count!=0)
            {
                if (Animal.JumpDetect.Count != 0)
                {
                    Cancel();
                    return BehaviourTreeStatus.Failure;
                }

                // The upward impulse is added only while grounded, so holding against a step does
                // not stack jumps in mid-air.
                if (Animal.Ground)
                {
                    jumpForce.y = JumpSpeed;
                }
                
            }

            // Being within 0.1 units counts as arrival.
            if (Vector3.Distance(Animal.transform.position, Target) > 0.1f)
            {
                // For example, with a target 3 units east and Speed 2, the velocity is (2, vy, 0).
                // Keeping the current vertical speed leaves gravity and the hop impulse working.
                var vel = (Target - Animal.transform.position).normalized * Speed;

                vel.y = Animal.rigidbody.velocity.y;
                Animal.rigidbody.velocity = vel;
                Animal.rigidbody.AddForce(jumpForce, ForceMode.Impulse);
                return BehaviourTreeStatus.Running;
            }

            // Horizontal motion is cleared on arrival so the animal does not slide past the
            // target.
            Animal.rigidbody.velocity = new Vector3(0, Animal.rigidbody.velocity.y, 0);
            return BehaviourTreeStatus.Success;
            
        }

        public override BehaviourTreeStatus End(TimeData t)
        {
            Animal.GetComponent<Animation>().Stop(Anim.name);
            return BehaviourTreeStatus.Success;
        }
    }
    [System.Serializable]
    public class InteractTask : AiTask
    {
        public bool NeedInteract;
        public AnimationClip Anim;

        public override void Reset()
        {
            NeedInteract = false;
        }

        public override BehaviourTreeStatus Begin(TimeData t)
        {
            // The clip plays only when a click requested it and it is not already playing. StopAll
            // cuts off any idle or walk clip.
            if (!Animal.GetComponent<Animation>().IsPlaying(Anim.name) && NeedInteract)
            {
                Animal.GetComponent<Animation>().wrapMode = WrapMode.Once;
                Animal.GetComponent<Animation>().Play(Anim.name, PlayMode.StopAll);
                
                if(Animal.Sound)
                {
                    Animal.GetComponent<AudioSource>().Play();
                }
                // The request is cleared here so later ticks don't restart the clip.
                NeedInteract = false;
            }
            return BehaviourTreeStatus.Success;
        }

        public override BehaviourTreeStatus Runing(TimeData t)
        {
            // The interaction holds the tree while its one-shot clip plays. With no request
            // pending, this returns Success at once and the sequence moves on to idle.
            if (Animal.GetComponent<Animation>().IsPlaying(Anim.name))
                return BehaviourTreeStatus.Running;
            NeedInteract = false;
            return BehaviourTreeStatus.Success;
        }

        public override BehaviourTreeStatus End(TimeData t)
        {
            if (NeedInteract)
            {
                Animal.GetComponent<Animation>().Stop(Anim.name);
                NeedInteract = false;
            }
            return BehaviourTreeStatus.Success;
        }
    }


    public AudioClip Sound;
    /// <summary>
    /// The shadow is shown only while grounded and is snapped to the floor in Update.
    /// </summary>
    public GameObject Shadow;
    public IdleTask Idle;
    public WalkTask Walk;
    public InteractTask Interact;

    /// <summary>
    /// This player's chunk and AnimalCullDist decide in Update when the animal is released.
    /// </summary>
    [Libs.Unity.Attributes.MonoBean]
    private Player _player;

    private IBehaviourTreeNode tree;
    private BehaviourTreeBuilder _builder;
    
    /// <summary>
    /// These are filled by the checker boxes' TriggerStay events and emptied at the end of each
    /// Update, so a walk step only sees recent contacts.
    /// </summary>
    public HashSet<Collider> FrontDetect = new HashSet<Collider>();
    public HashSet<Collider> JumpDetect = new HashSet<Collider>();

    private GameObject _frontChecker;
    private GameObject _jumpChecker;
    private GameObject _stickChecker;

    /// <summary>
    /// This caches the chunk the animal was last found in. It is compared with CurrentChunk to
    /// detect crossing a chunk border.
    /// </summary>
    private Chunk current;

    public Animal()
    {
        
    }

    /// <summary>
    /// The method picks a random horizontal direction and casts from half a unit above the
    /// collider's bottom. If a block is hit, the distance is cut to half a unit before it. A second
    /// cast one unit lower, using the already shortened distance, trims the distance again when
    /// RaycastEmpty reports a cell. For example, with dist 4 and a wall entered at 2.7, the result
    /// is about 2.2 along the ray unless the lower cast stops sooner.
    /// </summary>
    public static Vector3 FindTargetInView(Collider collider, float dist = 10f)
    {
        var dir = new Vector3(Random.value - 0.5f, 0, Random.value - 0.5f);
        dir.Normalize();
        var bounds = collider.bounds;
        var mid = bounds.center;
        mid.y = bounds.min.y + 0.5f;
        Vector3i targetPost;
        var offset = 0.5f;
        var ray = new Ray(mid, dir);
        if (BlockRay.Raycast(ray, out targetPost, dist, true))
        {
            var block = targetPost.PositionToBounds();
            block.IntersectRay(ray, out dist);
            dist = Mathf.Max(dist - offset, 0f);
        }
    
        var baseRay = new Ray(new Vector3(mid.x, mid.y - 1, mid.z), dir);
        if (BlockRay.RaycastEmpty(baseRay, out targetPost, dist, true))
        {
            var block = targetPost.PositionToBounds();
            block.IntersectRay(baseRay, out dist);
            dist = Mathf.Max(dist - offset, 0f);
        }
        
        // This draws the chosen path in the Scene view for 5 seconds.
        Debug.DrawLine(ray.origin, ray.origin + ray.direction * dist, Color.green, 5f);
       
        
        return  ray.origin + ray.direction * dist;
    }

    void Start()
    {
        GetComponent<InteractAble>().ClickAction += ClickAction;
        if (Sound)
        {
            GetComponent<AudioSource>().clip = Sound;
        }
        InitChecker();
        // The outer sequence runs interact, then idle, then walk. A full pass returns Success, and
        // Update then re-seeds the tasks for a new cycle. The Do delegates bind the current task
        // objects, so the Idle, Walk and Interact fields must not be replaced after Start.
        _builder =  new BehaviourTreeBuilder()
                .Sequence("WalkStop")
                .Sequence("Interact")
                .Do("Begin Interact", Interact.Begin)
                .Do("Interacting", Interact.Runing)
                .Do("End Interact", Interact.End)
                .End()
                .Sequence("Idle")
                .Do("Begin Idle", Idle.Begin)
                .Do("Idle", Idle.Runing)
                .Do("End Idle", Idle.End)
                .End()
                .Sequence("Walk")
                .Do("Begin Walk", Walk.Begin)
                .Do("Walking", Walk.Runing)
                .Do("End Walk", Walk.End)
                .End()
                .End();
        // BuildTree runs before the first tick so every task has its Animal reference and fresh
        // random values.
        BuildTree();
        tree = _builder.Build();
    }

    /// <summary>
    /// Cancelling walk and idle makes the current step finish on its next tick, which lets the
    /// requested interaction play. Returning true reports the click as handled.
    /// </summary>
    private bool ClickAction(GameObject gameObject, int i)
    {
        Interact.NeedInteract = true;
        Walk.Cancel();
        Idle.Cancel();
        DailyQuest.Instance.InteractiveWithAnimal();
        return true;
    }

    public override void Init()
    {
        // A reused animal starts with no stale detections, idle time or walk target.
        FrontDetect.Clear();
        JumpDetect.Clear();
        base.Init();
        BuildTree();

        
        
    }

    /// <summary>
    /// Each checker is a trigger child on the Checker layer with zeroed local position and
    /// rotation. Its box centre is therefore in the animal's local space, and forward follows the
    /// animal's facing.
    /// </summary>
    void InitChecker()
    {
        var box = GetComponent<BoxCollider>();
        

        _stickChecker = new GameObject();
        _stickChecker.layer = LayerMask.NameToLayer("Checker");
        _stickChecker.transform.parent = transform;
        _stickChecker.AddComponent<BoxCollider>();
        var boxCol = _stickChecker.GetComponent<BoxCollider>();
        boxCol.isTrigger = true;
        boxCol.center = box.center;
        // The box is shrunk by half a unit, so a 1-unit body gives a 0.5 box that touches Ground
        // only when the animal is sunk into terrain.
        boxCol.size = box.size - Vector3.one * 0.5f;


        var boxChecker = _stickChecker.AddComponent<FrontCheck>();
        boxChecker.TriggerStay += StickStay;
        
        _stickChecker.transform.localRotation = Quaternion.identity;
        _stickChecker.transform.localPosition = Vector3.zero;

        _frontChecker = new GameObject();
        _frontChecker.layer = LayerMask.NameToLayer("Checker");
        _frontChecker.transform.parent = transform;
        _frontChecker.AddComponent<BoxCollider>();
        boxCol = _frontChecker.GetComponent<BoxCollider>();
        boxCol.isTrigger = true;
        boxCol.center = box.center + Vector3.forward * 0.5f;
        // The front box sits half a unit ahead, and a 1-unit body gives a 0.85 box.
        boxCol.size = box.size - Vector3.one * 0.15f;
        
        
        boxChecker = _frontChecker.AddComponent<FrontCheck>();
        boxChecker.TriggerStay += FrontStay;
        
        _frontChecker.transform.localRotation = Quaternion.identity;
        _frontChecker.transform.localPosition = Vector3.zero;

        _jumpChecker = new GameObject();
        _jumpChecker.layer = LayerMask.NameToLayer("Checker");
        _jumpChecker.transform.parent = transform;
        _jumpChecker.AddComponent<BoxCollider>();
        boxCol = _jumpChecker.GetComponent<BoxCollider>();
        boxCol.isTrigger = true;

        // This is the union of a 0.8 box one unit up and another one unit up and one forward. Its
        // z range runs from -0.4 to 1.4, giving size (0.8, 0.8, 1.8) centred half a unit forward.
        var bounds = new Bounds(box.center + Vector3.up, box.size - Vector3.one * 0.2f);
        var extense = new Bounds(box.center + Vector3.up + Vector3.forward, box.size - Vector3.one * 0.2f);
        bounds.Encapsulate(extense);
        boxCol.center = bounds.center;
        boxCol.size = bounds.size;

        boxChecker = _jumpChecker.AddComponent<FrontCheck>();
        boxChecker.TriggerStay += JumpStay;
        
        _jumpChecker.transform.localRotation = Quaternion.identity;
        _jumpChecker.transform.localPosition = Vector3.zero;
    }

    void StickStay(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            // While the body overlaps ground, it is lifted a whole unit on each stay event.
            transform.position = transform.position + Vector3.up;
        }
    }

    void FrontStay(Collider other)
    {
        FrontDetect.Add(other);
    }

    void JumpStay(Collider other)
    {
        JumpDetect.Add(other);
    }

    /// <summary>
    /// This only rebinds the tasks and re-randomises idle and walk; the tree itself is built once.
    /// The Animal references must be set before Reset reads them.
    /// </summary>
    void BuildTree()
    {
        Walk.Animal = this;
        Idle.Animal = this;
        Interact.Animal = this;
        Idle.Reset();
        Walk.Reset();
        
    }

    void Update()
    {
        var status = tree.Tick(new TimeData(Time.deltaTime));
        // Success and Failure, such as a blocked walk, both re-seed the tasks for the next pass.
        if (status != BehaviourTreeStatus.Running)
        {
            BuildTree();
        }

        if (current == null || current.Data.Position != CurrentChunk)
        {
            try
            {
                // The indexer throws when the chunk isn't indexed, and the catch returns the
                // animal to the pool. If the weak reference has been collected, current becomes
                // null and the lookup is retried next frame.
                var chunk = _world.ChunkManager.Index[CurrentChunk].Target as Chunk;
                if (chunk != current)
                {
                    current = chunk;
                }
            }
            catch
            {
                GameObjectManager.Instance.Release(gameObject);
            }
            
            
        }

        // Zeroing pitch and roll keeps the animal upright whatever the physics did.
        var eular = transform.eulerAngles;
        eular.x = 0;
        eular.z = 0;
        transform.eulerAngles = eular;
        // The per-axis chunk distance is compared with the cull limit. For example, a player in
        // chunk (5,2) and an animal in (1,3) give (4,1), and the animal is released if
        // AnimalCullDist is below 4.
        var dist = _player.CurrentChunk - CurrentChunk;
        dist.x = Mathf.Abs(dist.x);
        dist.y = Mathf.Abs(dist.y);
        if (dist.x > _player.AnimalCullDist || dist.y > _player.AnimalCullDist)
        {
            GameObjectManager.Instance.Release(gameObject);
        }

        if (Shadow != null)
        {
            Shadow.SetActiveRecursively(Ground);
            // The shadow sits 0.01 above the rounded bottom of the collider.
            Shadow.transform.position = new Vector3(Shadow.transform.position.x, Mathf.Round(collider.bounds.min.y) + 0.01f, Shadow.transform.position.z);
        }

        // Only one rescue runs at a time, and only on an active object, where StartCoroutine can
        // run.
        if (transform.position.y < -10 && topCoroutine == null && gameObject.activeSelf)
        {
            topCoroutine = StartCoroutine(GoToTop());
        }
        
        // Clearing here means the next frame's walk step sees only fresh trigger contacts.
        FrontDetect.Clear();
        JumpDetect.Clear();
    }

    private Coroutine topCoroutine;

    void OnDisable()
    {
        // Dropping the handle lets a new rescue start after the object is reused.
        topCoroutine = null;
    }

    /// <summary>
    /// The coroutine retries every frame until the chunk under the animal is indexed, loaded and
    /// ready. Then it scans that column downward for the highest active non-liquid block and places
    /// the animal above it. While the chunk is missing, vertical velocity is zeroed so the animal
    /// stops falling further.
    /// </summary>
    IEnumerator GoToTop()
    {
        while (true)
        {
            var pos = transform.position.ToWorldPosition();
            var cp = pos.ToChunkPos();
            System.WeakReference rf;
            if (_world.ChunkManager.Index.TryGetValue(cp, out rf))
            {
                var chunk = rf.Target as Chunk;
                if (chunk != null && !chunk.Data.None && chunk.Data.Ready)
                {
                    for (var i = Voxel.Config.ChunkY - 1; i >= 0; i--)
                    {
                        // Local coordinates subtract the chunk origin, whose y component holds the
                        // world z origin.
                        var state = chunk.Data.GetState(pos.x - cp.x, i, pos.z - cp.y);
                        if (state.HasFlag(BlockState.Active) && !state.HasFlag(BlockState.Liquid))
                        {
                            // If no block is found, pos.y keeps the fallen height.
                            pos.y = i;
                            break;
                        }
                    }
                    yield return new WaitForFixedUpdate();
                    // This centres the animal on the block and places it 2.5 above its base. For
                    // example, a top block at y 40 puts it at (x+0.5, 42.5, z+0.5).
                    transform.position = (Vector3)pos + new Vector3(0.5f, 2.5f, 0.5f);
                    topCoroutine = null;
                    yield break;
                }
                yield return new WaitForFixedUpdate();
            }
            else
            {
                var v = rigidbody.velocity;
                v.y = 0;
                rigidbody.velocity = v;
            }
            yield return null;
        }
    }
}
