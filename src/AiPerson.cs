/*
 * Drives a wandering voxel creature through a behaviour tree of three task sequences, Interact,
 * Idle and Walk, each made of Begin, Runing and End leaves. Update ticks the tree once per frame.
 * Whenever the tree returns anything but Running, Update calls BuildTree to reset Idle and Walk,
 * which gives a new idle duration and walk target for the next cycle. Three child trigger boxes
 * report overlaps into FrontDetect and JumpDetect; WalkTask reads these to hop or give up, and
 * Update clears them at the end of the frame. A click flags Interact and cancels the other two
 * tasks, while Update also keeps the body upright, deactivates it when far from the player or off
 * known chunks, and lifts it back onto terrain after a fall.
 */
using UnityEngine;
using System.Collections;
using FluentBehaviourTree;
using System;
using Voxel;
using Voxel.World;
using Voxel.Math;
using System.Collections.Generic;
[RequireComponent(typeof(AudioSource))]
public class AiPerson : Creature
{
    /// <summary>
    /// Picks a random horizontal direction and returns a point along it, starting half a unit above
    /// the bottom of the collider. The range starts at dist and is cut to 0.5 short of the first
    /// block the ray meets. A second ray one unit lower, tested with BlockRay.RaycastEmpty within
    /// that cut range, can shorten it again the same way. For example, with dist 4 and a block
    /// entered at 2.3, the result lies 1.8 along the ray.
    /// </summary>
    public static Vector3 FindTargetInView(Collider collider,float dist=10f)
    {
        // Each component is drawn from -0.5 to 0.5 and y is zero, so after normalizing the
        // direction is flat with length one.
        Vector3 forward = new Vector3(UnityEngine.Random.value-0.5f, 0, UnityEngine.Random.value-0.5f).normalized;
        Bounds bound = collider.bounds;
        Vector3 point = (bound.center);
        point.y = bound.min.y + 0.5f;
        Vector3i raycasthit;
        float initDist = 0.5f;
        Ray rWall = new Ray(point, forward);

        if (BlockRay.Raycast(rWall,out raycasthit, dist,true))
        {
            // IntersectRay overwrites dist with the distance at which the ray enters the hit
            // block's bounds; subtracting initDist and clamping at zero keeps the point out of
            // that block.
            Bounds b = raycasthit.PositionToBounds();
            b.IntersectRay(rWall, out dist);
            dist = Mathf.Max(dist - initDist,0f);
        }
        var newPoint = point;
        newPoint.y -= 1;
        Ray rGround = new Ray(newPoint, forward);
        // Searched only up to the distance already kept, so a hit here can only shorten the
        // result.
        if (BlockRay.RaycastEmpty(rGround, out raycasthit, dist,true))
        {
            Bounds b = raycasthit.PositionToBounds();
            b.IntersectRay(rGround, out dist);
            dist = Mathf.Max(dist - initDist, 0f);
        }

        Debug.DrawLine(rWall.origin, rWall.origin + rWall.direction * dist,Color.green,5);
        // The point always lies on the upper ray, whichever ray set the distance.
        return rWall.origin + rWall.direction * dist;
    }
    override protected void Awake()
    {
        base.Awake();
        // Each texture array needs at least one entry, since Random.Range(0, 0) returns 0 and
        // index 0 would then be out of range.
        body.material.mainTexture = bodys[UnityEngine.Random.Range(0, bodys.Length)];
        head.material.mainTexture = heads[UnityEngine.Random.Range(0, heads.Length)];
        leg.material.mainTexture = legs[UnityEngine.Random.Range(0, legs.Length)];
    }

    /// <summary>
    /// Base for the tree's leaf tasks. Begin, Runing and End each return a status the tree acts on,
    /// Reset prepares a fresh cycle, and Cancel makes the running step finish early. Animal must be
    /// set, as BuildTree does, before any of them runs.
    /// </summary>
    [Serializable]
    public class AiTask
    {
        internal AiPerson Animal;
        virtual public void Reset() { }
        virtual public BehaviourTreeStatus Begin(TimeData t) {
            return BehaviourTreeStatus.Success;
        }
        virtual public BehaviourTreeStatus Runing(TimeData t) {
            return BehaviourTreeStatus.Success;
        }
        virtual public BehaviourTreeStatus End(TimeData t) {
            return BehaviourTreeStatus.Success;
        }
        virtual public void Cancel() { }
    }
    [Serializable]
    public class IdleTask : AiTask
    {
        public AnimationClip Anim;
        public LayerMask Mask;
        public Vector3 LookDirect;
        public Transform Target;
        /// <summary>
        /// Seconds left in the current idle; Reset draws it and Runing counts it down.
        /// </summary>
        private float time = 3;
        /// <summary>
        /// These three rates are thresholds for Random.value, drawn on each idle frame, and an
        /// event fires when the value is above its threshold. So 0.98 changes the gaze on about 2%
        /// of frames, 0.76 looks for a neighbour on about 24%, and 0.999 plays the sound on about
        /// 0.1%.
        /// </summary>
        public float changeLookRate = 0.98f;
        public float lookAtOtherRate = 0.76f;
        public float playSound = 0.999f;
        public float RotSpeed = 8;
        public Vector2 TimeRange = new Vector2(1.6f,5.5f);

        public override void Reset()
        {
            // With the default range the idle lasts between 1.6 and 5.5 seconds.
            time = UnityEngine.Random.Range(TimeRange.x, TimeRange.y);
            LookDirect = Animal.transform.forward;
        }
        public override void Cancel()
        {
            // A zero timer makes the next Runing return Success, ending the idle.
            time = 0;
        }
        override public BehaviourTreeStatus Begin(TimeData t)
        {
            Animal.GetComponent<AnimationController>().SetWrapMode(WrapMode.Loop);
            Animal.GetComponent<AnimationController>().CrossFade(Anim.name);
            return BehaviourTreeStatus.Success;
        }
        override public BehaviourTreeStatus Runing(TimeData t)
        {
            time -= t.deltaTime;
            if (time > 0)
            {
                // Cleared every frame, so the creature faces a neighbour only on frames where the
                // scan below runs and finds one.
                Target = null;
                if (UnityEngine.Random.value > playSound && this.Animal.Sound)
                {
                    Animal.GetComponent<AudioSource>().Play();
                }
                if (UnityEngine.Random.value > lookAtOtherRate)
                {
                    // Takes the first collider within 5 units on Mask that does not belong to this
                    // creature's own transform.
                    var cList = Physics.OverlapSphere(Animal.transform.position, 5, Mask.value);
                    for (int i = 0; i < cList.Length; i++)
                    {
                        if (cList[i].transform != this.Animal.transform)
                        {
                            Target = cList[i].transform;
                            break;
                        }
                    }
                }
                if (Target == null)
                {
                    if (UnityEngine.Random.value > changeLookRate)
                    {
                        // Turns the gaze up to 60 degrees either side of the current yaw.
                        var angle = Animal.transform.eulerAngles.y;
                        angle += UnityEngine.Random.Range(-60f, 60f);
                        Quaternion rotation = Quaternion.Euler(0, angle, 0);
                        this.LookDirect = rotation.GetForwardVector();
                    }
                }
                else
                {
                    this.LookDirect = Target.position - Animal.transform.position;
                }
                // Flattening keeps the turn about the vertical axis. A target straight above or
                // below leaves a zero vector, which the check below skips because LookRotation
                // needs a non-zero direction.
                this.LookDirect.y = 0;

                if (this.LookDirect != Vector3.zero)
                {
                    var rot = Quaternion.LookRotation(this.LookDirect);
                    // Eases toward the gaze: at RotSpeed 8 and 60 frames per second, each frame
                    // covers about 13% of the remaining angle.
                    Animal.transform.rotation = Quaternion.Slerp(Animal.transform.rotation, rot, RotSpeed * Time.deltaTime);
                }
                return BehaviourTreeStatus.Running;
            }
            else {
                return BehaviourTreeStatus.Success;
            }
        }

        override public BehaviourTreeStatus End(TimeData t)
        {
            Animal.GetComponent<AnimationController>().Stop(Anim.name);
            return BehaviourTreeStatus.Success;
        }
    }
    [Serializable]
    public class WalkTask : AiTask 
    {
        public AnimationClip Anim;
        /// <summary>
        /// Horizontal speed written straight into the rigidbody velocity while walking.
        /// </summary>
        public float Speed;
        /// <summary>
        /// Upward velocity added in one step when something is ahead and the creature is grounded.
        /// </summary>
        public float JumpSpeed = 0.2f;
        /// <summary>
        /// Slerp factor per second that Begin uses to turn toward the target.
        /// </summary>
        public float RotSpeed = 0.2f;

        public Vector3 Target;

        override public void Cancel()
        {
            // Putting the target at the current position makes Runing see a distance below 0.1 and
            // return Success.
            Target = Animal.transform.position;
        }
        override public void Reset()
        {
            // The view point is passed through ObjectToWorld and then jittered. Random.Range(-2,
            // 2) on ints gives -2 to 1, so with the 0.5 added each horizontal offset is -1.5,
            // -0.5, 0.5 or 1.5. The next line replaces the y offset with the creature's own
            // height.
            Target = FindTargetInView(Animal.collider, 4);
            Target =  Target.ObjectToWorld() + new Vector3(UnityEngine.Random.Range(-2, 2) + 0.5f, 0.5f, UnityEngine.Random.Range(-2, 2) + 0.5f);
            Target.y = Animal.transform.position.y;
        }
        override public BehaviourTreeStatus Begin(TimeData t) {
            Animal.GetComponent<AnimationController>().SetWrapMode(WrapMode.Loop);
            Animal.GetComponent<AnimationController>().CrossFade(Anim.name);
            var dir = Target - Animal.transform.position;
            dir.y = 0;
            if (dir.magnitude > 0.01f)
            {
                dir = dir.normalized;
                var rot = Quaternion.LookRotation(dir);
                Animal.transform.rotation = Quaternion.Slerp(Animal.transform.rotation, rot, RotSpeed * Time.deltaTime);
            }

            // Stays Running until forward is within 0.1 of the flat direction to Target, so
            // walking starts only after facing it, or at once when already on it.
            if (dir.magnitude <= 0.01f || Vector3.Distance(Animal.transform.forward, dir) < 0.1f) {
                return BehaviourTreeStatus.Success;
            }
            return BehaviourTreeStatus.Running;
        }
        override public BehaviourTreeStatus Runing(TimeData t) {
            // Keeping the target at the body's height makes the arrival distance below purely
            // horizontal.
            Target.y = Animal.transform.position.y;
            Debug.DrawLine(Animal.transform.position, Target,Color.cyan);
            Vector3 jump = Vector3.zero;
            // Something is ahead. If the taller jump box is also blocked, the step is too high, so
            // the walk is cancelled and Failure fails the whole tree, after which Update resets
            // for a new target. Otherwise a grounded creature hops.
            if (Animal.FrontDetect.Count > 0) {
                if (Animal.JumpDetect.Count > 0) { 
                    Cancel();
                    return BehaviourTreeStatus.Failure;
                }
                else if (Animal.Ground) {
                    jump.y = JumpSpeed;
                }
            }
            if (Vector3.Distance(Animal.transform.position, Target) > 0.1f)
            {
                // Sets horizontal velocity toward the target at Speed while keeping the current
                // vertical velocity, so gravity and hops still act.
                var dir = (Target - Animal.transform.position).normalized * Speed;
                dir.y = Animal.rigidbody.velocity.y;
                Animal.rigidbody.velocity = dir;
                // VelocityChange adds JumpSpeed to y at once, ignoring mass; jump stays zero
                // unless a hop was chosen above.
                Animal.rigidbody.AddForce(jump,ForceMode.VelocityChange);
                return BehaviourTreeStatus.Running;
            }
            else {
                // Within 0.1 of the target, only the horizontal motion is stopped.
                Animal.rigidbody.velocity = new Vector3(0, Animal.rigidbody.velocity.y, 0);
                return BehaviourTreeStatus.Success;
            }
            
        }

        override public BehaviourTreeStatus End(TimeData t)
        {
            Animal.GetComponent<AnimationController>().Stop(Anim.name);
            return BehaviourTreeStatus.Success;
        }
    }

    [Serializable]
    public class InteractTask : AiTask
    {
        /// <summary>
        /// Set by ClickAction and cleared once an interaction animation starts or finishes.
        /// </summary>
        public bool NeedInteract = false;
        public AnimationClip[] Anims;
        public AnimationClip Anim;

        override public void Reset()
        {
            NeedInteract = false;
        }
        override public BehaviourTreeStatus Begin(TimeData t)
        {
            // A clip is chosen on every Begin, even when nothing plays, so Anims needs at least
            // one entry.
            int index = UnityEngine.Random.Range(0, Anims.Length);
            Anim = Anims[index];
            // A click while one of Anims is still playing starts nothing. Runing then clears the
            // flag when playback ends, so that click is dropped rather than queued.
            if (!Animal.GetComponent<AnimationController>().IsPlaying(Anims) && NeedInteract)
            {
                // LookAt may tilt the body toward the player; Update zeroes the x and z angles
                // again each frame.
                Animal.transform.LookAt(Animal._player.transform);
                Animal.GetComponent<AnimationController>().SetWrapMode(WrapMode.Once);
                // Once plays the clip a single time, and StopAll interrupts the looping idle or
                // walk animation.
                Animal.GetComponent<AnimationController>().Play(Anim.name, PlayMode.StopAll);
                if (Animal.Sound)
                {
                    Animal.GetComponent<AudioSource>().Play();
                }
                NeedInteract = false;
            }
            return BehaviourTreeStatus.Success;
        }
        override public BehaviourTreeStatus Runing(TimeData t)
        {
            // Returning Running here holds the tree in the Interact sequence, so Idle and Walk do
            // not run while a clip plays.
            if (Animal.GetComponent<AnimationController>().IsPlaying(Anims))
            {
                return BehaviourTreeStatus.Running;
            }
            else
            {
                NeedInteract = false;
                return BehaviourTreeStatus.Success;
            }
        }

        override public BehaviourTreeStatus End(TimeData t)
        {
            if (NeedInteract)
            {
                Animal.GetComponent<AnimationController>().Stop(Anim.name);
                NeedInteract = false;
            }
            return BehaviourTreeStatus.Success;
        }
    }

    public AudioClip Sound;
    public GameObject Shadow;

    public AiPerson.IdleTask Idle;
    public AiPerson.WalkTask Walk;
    public AiPerson.InteractTask Interact;

    public SkinnedMeshRenderer body;
    public SkinnedMeshRenderer head;
    public SkinnedMeshRenderer leg;

    public Texture[] bodys;
    public Texture[] heads;
    public Texture[] legs;


    [Libs.Unity.Attributes.MonoBean]
    private Player _player;

    IBehaviourTreeNode tree;
    BehaviourTreeBuilder _builder;

    GameObject _frontChecker;
    GameObject _jumpChecker;
    GameObject _stickChecker;

    /// <summary>
    /// Colliders reported by the front and jump trigger boxes; WalkTask reads them during the tree
    /// tick, and Update clears both at the end of each frame.
    /// </summary>
    public HashSet<Collider> FrontDetect = new HashSet<Collider>();
    public HashSet<Collider> JumpDetect = new HashSet<Collider>();

    
    /// <summary>
    /// Chunk the creature was last found in; Update refreshes it when its position no longer
    /// matches CurrentChunk.
    /// </summary>
    Chunk current = null;

    /// <summary>
    /// Non-null while GoToTop is running, so Update starts at most one at a time.
    /// </summary>
    Coroutine topCoroutine = null;

    void Start() {
        // Clicks on this object's InteractAble run ClickAction.
        GetComponent<InteractAble>().ClickAction += ClickAction;
        if (Sound) {
            GetComponent<AudioSource>().clip = Sound;
        }
        InitChecker();
        
        // One cycle runs Interact, then Idle, then Walk. A sequence stops at the first step
        // returning Running or Failure, so each task holds the tree until its Runing succeeds, and
        // the whole tree returns Success once the walk arrives.
        _builder = new BehaviourTreeBuilder()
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
        // BuildTree only binds and resets the task instances whose methods the Do steps already
        // hold, so the built tree stays valid when Update calls BuildTree again later.
        BuildTree();
        tree = _builder.Build();
    }

    /// <summary>
    /// Zeroing the idle timer and pulling the walk target to the current position makes both tasks
    /// succeed at once, so neither resumes after the interaction.
    /// </summary>
    bool ClickAction(GameObject gameObject,int i) {
        Interact.NeedInteract = true;
        Walk.Cancel();
        Idle.Cancel();
        return true;
    }
    /// <summary>
    /// Empties the detection sets and resets Idle and Walk after the base initialization.
    /// </summary>
    public override void Init()
    {
        FrontDetect.Clear();
        JumpDetect.Clear();

        base.Init();
        BuildTree();
    }
    /// <summary>
    /// Adds three trigger boxes as children on the Checker layer, each sized from the body's
    /// BoxCollider and each forwarding its TriggerStay to a handler here. Their local position and
    /// rotation are zeroed, so the offsets set on each box centre are in the body's local space and
    /// turn with it.
    /// </summary>
    void InitChecker()
    {
        var box = GetComponent<BoxCollider>();
        _stickChecker = new GameObject();
        _stickChecker.layer = LayerMask.NameToLayer("Checker");
        _stickChecker.transform.parent = this.transform;
        _stickChecker.AddComponent<BoxCollider>();
        var _collider = _stickChecker.GetComponent<BoxCollider>();
        _collider.isTrigger = true;
        _collider.center = (box.center);
        // Shrunk by 0.5 on each axis, so a 1 by 2 by 1 body gives 0.5 by 1.5 by 0.5 and the box
        // only touches ground the body has sunk into.
        _collider.size = (box.size - Vector3.one * 0.5f);
        var checker = _stickChecker.AddComponent<FrontCheck>();
        checker.TriggerStay += StickStay;
        _stickChecker.transform.localRotation = Quaternion.identity;
        _stickChecker.transform.localPosition = Vector3.zero;

        _frontChecker = new GameObject();
        _frontChecker.layer = LayerMask.NameToLayer("Checker");
        _frontChecker.transform.parent = this.transform;
        _frontChecker.AddComponent<BoxCollider>();
        _collider = _frontChecker.GetComponent<BoxCollider>();
        _collider.isTrigger = true;
        // Half a unit ahead of the body and 0.15 smaller on each axis, catching obstacles in the
        // walking path.
        _collider.center = (box.center) + Vector3.forward * 0.5f;
        _collider.size = (box.size - Vector3.one * 0.15f);
        checker = _frontChecker.AddComponent<FrontCheck>();
        checker.TriggerStay += FrontStay;
        _frontChecker.transform.localRotation = Quaternion.identity;
        _frontChecker.transform.localPosition = Vector3.zero;

        _jumpChecker = new GameObject();
        _jumpChecker.layer = LayerMask.NameToLayer("Checker");
        _jumpChecker.transform.parent = this.transform;
        _jumpChecker.AddComponent<BoxCollider>();
        _collider = _jumpChecker.GetComponent<BoxCollider>();
        _collider.isTrigger = true;
        // Covers the space one unit up, both over the body and one unit ahead. For a body centred
        // at (0,1,0) of size (1,2,1), the two boxes of size (0.8,1.8,0.8) at (0,2,0) and (0,2,1)
        // merge into one at (0,2,0.5) of size (0.8,1.8,1.8).
        var _bound = new Bounds((box.center) + Vector3.up, box.size - Vector3.one * 0.2f);
        var _bound1 = new Bounds((box.center) + Vector3.up + Vector3.forward, box.size - Vector3.one * 0.2f);
        _bound.Encapsulate(_bound1);
        _collider.center = (_bound.center);
        _collider.size = (_bound.size);
        checker = _jumpChecker.AddComponent<FrontCheck>();
        checker.TriggerStay += JumpStay;
        _jumpChecker.transform.localRotation = Quaternion.identity;
        _jumpChecker.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// While the inner box overlaps a collider on the Ground layer, the creature is lifted one unit
    /// on each report.
    /// </summary>
    void StickStay(Collider other) {
        if (other.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            transform.position = transform.position + Vector3.up;
        }
    }
    void FrontStay(Collider other) {
        FrontDetect.Add(other);
    }
    void JumpStay(Collider other) {
        JumpDetect.Add(other);
    }
    /// <summary>
    /// Builds nothing despite the name: it gives the tasks their owner and resets Idle and Walk,
    /// leaving Interact untouched so a pending click survives.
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
        // Both Success and Failure end the cycle and trigger a reset.
        var status = tree.Tick(new TimeData(Time.deltaTime));
        if (status != BehaviourTreeStatus.Running)
        {
            BuildTree();
        }
        // If the chunk lookup throws, the creature is deactivated.
        if (current == null || current.Data.Position != CurrentChunk) {
            try {
                Chunk chunk = this._world.ChunkManager.Index[this.CurrentChunk].Target as Chunk;
                if (chunk != current) {
                    current = chunk;
                }
            }
            catch {
                this.gameObject.SetActiveRecursively(false);
            }
        }
        // Keeps only the yaw, undoing any tilt from LookAt or physics.
        Vector3 angle = transform.eulerAngles;
        angle.x = 0;
        angle.z = 0;
        transform.eulerAngles = angle;

        //distance
        var d = _player.CurrentChunk - CurrentChunk;
        d.x = Mathf.Abs(d.x);
        d.y = Mathf.Abs(d.y);
        if (d.x > _player.AnimalCullDist || d.y > _player.AnimalCullDist) {
            this.gameObject.SetActiveRecursively(false);
        }

        if (Shadow != null)
        {
            // The shadow is shown only while grounded and is set just above the rounded bottom of
            // the collider, so a bottom at 3.02 gives 3.01.
            Shadow.SetActiveRecursively(Ground);
            Shadow.transform.position = new Vector3(Shadow.transform.position.x, Mathf.Round(this.collider.bounds.min.y) + 0.01f, Shadow.transform.position.z);
        }
        // The activeSelf check matters because the object may have been deactivated earlier in
        // this same Update, and a coroutine cannot start on an inactive object.
        if (transform.position.y < -10 && topCoroutine == null && this.gameObject.activeSelf) {
            topCoroutine = StartCoroutine(GoToTop());
        }
        // Cleared after the tree has read them, so the next tick sees only overlaps reported
        // since.
        FrontDetect.Clear();
        JumpDetect.Clear();
    }
    void OnDisable() {
        // Unity stops coroutines when the object is disabled, so the handle is dropped to let
        // GoToTop start again later.
        topCoroutine = null;
    }
    /// <summary>
    /// Loops once per frame until the creature's chunk is known and Ready. It then scans that
    /// column from the top block down to the highest solid block that is not water and moves the
    /// creature there, centred on the block and 2.5 units above its lower corner. While the chunk
    /// is missing from the index, only horizontal velocity is cleared and the search retries.
    /// </summary>
    System.Collections.IEnumerator GoToTop() {
        while (true) 
        {
            Vector3i pos = transform.position.ToWorldPosition();
            Vector2i chunkPos = pos.ToChunkPos();
            WeakReference rf;
            if (_world.ChunkManager.Index.TryGetValue(chunkPos, out rf))
            {
                Chunk chunk = rf.Target as Chunk;
                if (chunk != null && chunk.Data.Ready)
                {
                    for (int i = Config.ChunkY - 1; i >= 0; i--)
                    {
                        // chunkPos is subtracted to get the column inside the chunk, with its y
                        // component pairing with z.
                        var state = chunk.Data.GetState(pos.x - chunkPos.x, i, pos.z - chunkPos.y);
                        if (state.HasFlag(BlockState.Solid) && !state.HasFlag(BlockState.Water))
                        {
                            pos.y = i;
                            break;
                        }
                    }
                    yield return new WaitForFixedUpdate();
                    transform.position = pos + new Vector3(0.5f, 2.5f, 0.5f);
                    // Cleared after the move so Update can start another search if the creature
                    // falls again.
                    topCoroutine = null;
                    yield break;
                }
                yield return new WaitForFixedUpdate();
            }
            else {
                Vector3 velocity = rigidbody.velocity;
                velocity.y = 0;
                rigidbody.velocity = velocity;
            }
            yield return null;
        }
    }
}
