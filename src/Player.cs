/*
 * Drives the player actor. It keeps a name, level, experience and teleport count, grants coins and
 * gems on level-up, sets the view area, loads nearby animals and NPCs, and moves the player to
 * open positions. Awake loads saved data from Pref and places the transform from Info. Start
 * registers with ActorManager, in guide mode with a fixed area and bounds, otherwise from the view
 * distance setting. FixedUpdate samples the chunk under the player to choose the walking sound and
 * to stop vertical motion while chunks load. Update applies changes to Area, and OnDestroy saves
 * Info.
 */
using System;
using System.Collections;
using System.Linq;
using Libs.Unity.Attributes;
using MyDebuger;
using UnityEngine;
using Voxel;
using Voxel.Math;
using Voxel.World;
using System.Collections.Generic;

[RequireComponent(typeof(Equip))]
[AddComponentMenu("Actor/Player")]
public class Player : Creature, ISavable
{
    /// <summary>
    /// Each event starts with a handler that writes the new value to the Pref key that Load reads
    /// back. That handler also keeps the event non-null, so the setters invoke it without a check.
    /// </summary>
    public event Action<int> LevelChanged = level => { Pref.SetInt("Player_Level", level); };
    public event Action<int> ExpChanged = value => { Pref.SetInt("Player_Exp", value); };
    public event Action<string> NameChanged = value => { Pref.SetString("Player_Name", value); };
    public event Action<int> TeleportChanged = value => { Pref.SetInt("Player_Teleport", value); };

    /// <summary>
    /// The experience needed to leave the current level, taken from _levelTabel. Level 1 needs 200
    /// and level 14 needs 29900. Level 0, or any level at or past the table's end, gives 0, which
    /// Exp treats as the cap.
    /// </summary>
    public int ExpMax
    {
        get
        {
            if (_level < _levelTabel.Length && _level > 0)
            {
                return _levelTabel[_level];
            }
            return 0;
        }
    }

    [Persistent] private string _name = "Player";

    public string Name
    {
        get { return _name; }
        set
        {
            _name = value;
            NameChanged(_name);
        }
    }

    [Persistent] private int _exp;
    [Persistent] private int _level;
    [Persistent] private int _teleport;

    public int[] MaxSize = new[] {20, 10, 9, 6, 4};

    private int[] _levelTabel = new[] {0, 200, 600, 1000, 1200, 1500, 2000, 3500, 8000, 11000, 13000, 20000, 20000, 28000, 29900};

    [HideInInspector] public Backpack Backpack;
    [HideInInspector] public Equip Equip;

    [MonoBean] private RenderManager _render;

    public int GroundBlock;
    public int Area = 10;
    public float AnimalCullDist = 20f;


    [MonoBean] private BuildingManager _buildingManager;
    [MonoBean] private PersonCamera _camera;
    public int LevelCoin = 100;
    public int LevelGem = 4;

    [MonoBean] private Sounds _sounds;
    public StuckCheck StuckCheck;

    public AudioSource WalkSoundSource;


    [Persistent] public float RaycastDist = 5f;
    /// <summary>
    /// The Area last applied to the renderer and ActorManager. Update compares it with Area to
    /// detect changes.
    /// </summary>
    private int _area = 0;
    public int Level
    {
      get { return _level; }
        set
        {
            if (value < 0)
            {
                throw new Exception();
            }

            _level = value;
            // Rewards are granted for the new level before listeners and the main quest see it;
            // their experience may level up again, so listeners get the level reached.
            LevelUp();
            LevelChanged(_level);
            SingletonScript<MainQuest>.Instance.UpdateMainQuest();
        }
    }

    public int Exp
    {
        get { return _exp; }
        set
        {
            if (value < 0)
            {
                throw new Exception();
            }
            _exp = value;
            // Extra experience carries across levels. At level 1, setting 900 removes 200 (level
            // 2, 700 left), then 600 (level 3, 100 left), and stops because 100 < 1000. Level++
            // runs LevelUp, which sets Exp again, so this loop re-enters through nested setter
            // calls and ExpChanged fires once per call. When ExpMax is 0 (level 0 or the top
            // level), experience is zeroed instead of looping forever.
            while (_exp >= ExpMax)
            {
                if (ExpMax == 0)
                {
                    _exp = 0;
                    break;
                }
                _exp -= ExpMax;
                Level++;
            }
            ExpChanged(_exp);
        }
    }

    public int Teleport
    {
        get { return _teleport; }
        set
        {
            if (value < 0)
            {
                throw new Exception();
            }
            _teleport = value;
            TeleportChanged(value);
        }
    }

 

    public bool Fake;


    [Serializable]
    public class GuideSettings
    {
        public BoxCollider GuideBounds;
        public Vector3 GuideBegin = new Vector3(12.5f, 4, 12.5f);
        public int GuideArea = 3;
    }

    public GuideSettings Guides;

    public bool FreezeY;


    /// <summary>
    /// Registers debug console commands. INFO logs the applied area, and MOVE reads "x,y,z" from
    /// the second space-separated word, as in "MOVE 10,5,3". AREA sets Area, which Update applies
    /// on the next frame, and ignores input it cannot parse. LEVELUP adds one level with its
    /// rewards.
    /// </summary>
    private void PlayerCommand()
    {
        DebugCommand.CommandList["INFO"] = s => { Debuger.LogWarning(string.Format("AREA:{0}", _area)); };
        DebugCommand.CommandList["MOVE"] = str =>
        {
            string commandStr = str.Split(' ')[1];
            string[] data = commandStr.Split(',');
            transform.position = new Vector3(float.Parse(data[0]), float.Parse(data[1]), float.Parse(data[2]));
        };

        DebugCommand.CommandList["AREA"] = (str) =>
        {
            try
            {
                int i = Int32.Parse(str.Split(' ')[1]);
                Area = i;
            }
            catch (Exception)
            {

            }

           
        };
        DebugCommand.CommandList["LEVELUP"] = str => { Level++; };
    }

    /// <summary>
    /// Rewards grow with the level reached: with LevelCoin 100 and LevelGem 4, reaching level 3
    /// adds 300 gold and 12 gems. The experience reward is 0 but still goes through the Exp setter.
    /// </summary>
    private void LevelUp()
    {
        Backpack.Gold += GetEarnCoin(Level);
        Backpack.Gem += GetEarnGem(Level);
        Exp += GetEarnXp(Level);
    }

    protected override void Awake()
    {
        //加载Pref存储信息
        Load();
        PlayerCommand();

        //先加载基础信息 
        base.Awake();
        Backpack = GetComponent<Backpack>();
        Equip = GetComponent<Equip>();
        // Info was filled by Load above; in guide mode Load reads nothing, and Start moves the
        // player to GuideBegin instead.
        transform.position = this.Info.Position;
        transform.rotation = this.Info.Rotation;

        UpdatePosition();
    }

    private void OnStuck()
    {
        StartCoroutine(GoToTop());
    }


    /// <summary>
    /// Runs for the rest of the object's life and moves the player to the box center on any frame
    /// the player is outside it. Bounds is a struct, so later changes to the collider are not seen.
    /// </summary>
    IEnumerator MoveInBounds(Bounds bound)
    {
        while (true)
        {
            if (bound.Contains(transform.position))
            {
                yield return new WaitForEndOfFrame();
            }
            else
            {
                transform.position = bound.center;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator Start()
    {
        if (!Fake)
        {
            Init();
            if (UnityWorld.GuideMode)
            {
                transform.position = Guides.GuideBegin;

               

                // Writing the field directly starts guide mode at level 1 without rewards, Pref
                // saving or a quest update.
                _level = 1;
                try
                {
                    // Converts the guide area to the ActorManager area with integer division. If
                    // Config.ChunkX were 16, 3*25/16 gives 4.
                    Area = Guides.GuideArea*25/Config.ChunkX;
                    Debuger.Log("Area:"+Area);
                    _area = Area;
                    _render.Area = Area;
                    ActorManager.Add(this, _area);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    throw;
                }


                StartCoroutine(MoveInBounds(Guides.GuideBounds.bounds));
            }
            else
            {
                // CalcViewDist turns the saved view distance, 0.75 by default, into the area.
                Area = Settings.CalcViewDist(Pref.GetFloat("ViewDist", 0.75f));
                _area = Area;
                _render.Area = Area;

                try
                {
                    ActorManager.Add(this, Area);
                    _area = Area;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    throw;
                }
                
                // Player movement drives UpdateObjectsDelay. When a building starts or finishes,
                // the player is moved five blocks short of its minimum z.
                PositionChanged += UpdateObjectsDelay;

                _buildingManager.OnStart += MoveToBuilidng;
                _buildingManager.OnFinish += MoveToBuilidng;
                
            }


            StuckCheck.Stuck += OnStuck;
            StartCoroutine(FirstStart());

            // This zero-distance call still loads animals and NPCs, because _deltaMove starts at
            // 1000.
            UpdateObjectsDelay(Vector3i.Zero, Vector3i.Zero);
        }
        else
        {
            gameObject.SetActiveRecursively(false);
        }
        // 使玩家上下微动，防止与地面卡住
        for (int i = 0; i < 30; i++)
        {
            if (i%2 == 0)
            {
                gameObject.transform.position += Vector3.up*0.001f;
            }
            else
            {
                gameObject.transform.position -= Vector3.up*0.001f;
            }
            yield return new WaitForEndOfFrame();
        }

        // Added only after the 30 frames above, so level changes before then are not logged by
        // this handler.
        LevelChanged += level =>
        {
            Platform.LogEventWithParam("Level", "level", level.ToString());
        };
    }

    private float _deltaMove = 1000f;

    /// <summary>
    /// Adds up horizontal movement in blocks. With AnimalCullDist 20, animals reload within 20 and
    /// NPCs within 10 once the total passes 10, and the total then restarts from zero.
    /// </summary>
    private void UpdateObjectsDelay(Vector3i from, Vector3i to)
    {
        _deltaMove += Vector2i.Distance(new Vector2i(from.x, from.z), new Vector2i(to.x, to.z));
        if (_deltaMove > AnimalCullDist - 10f)
        {
            _deltaMove = 0;
            ActorManager.LoadAnimal(new Vector2(transform.position.x, transform.position.z), AnimalCullDist);
            
            ActorManager.LoadNpcs(new Vector2(transform.position.x, transform.position.z), AnimalCullDist-10f);
                }
    }

    public void MoveToBuilidng(BuildingInstance building)
    {
        MoveToBuilidng(building, 5);
    }

    /// <summary>
    /// Starts at the building's center x and bottom y, dist blocks short of its minimum z. It
    /// climbs one block at a time while that cell or the one above holds a block, and stops at
    /// ChunkY - 2 even if no gap is found. The player is placed one block above the result, and
    /// WakeUp makes physics act on the new position at once.
    /// </summary>
    public void MoveToBuilidng(BuildingInstance buildingInstance, int dist)
    {
        Bounds bounds = buildingInstance.Bounds;

        Vector3i position = new Vector3i(((int) bounds.center.x), (int) bounds.min.y, ((int) bounds.min.z) - (dist));

        for (var i = Mathf.RoundToInt(bounds.min.y); i < Config.ChunkY - 2; i++)
        {
            if (_world.Block[position] != 0 || _world.Block[position + Vector3i.Up] != 0)
            {
                position.y++;
            }
            else
            {
                break;
            }
        }
        transform.position = (Vector3) position + new Vector3(0, 1, 0);

        rigidbody.WakeUp();

        LookAt(buildingInstance.Bounds.center);

    }

    private void LookAt(Vector3 pos)
    {
        _camera.LookAt(pos);


    }

    /// <summary>
    /// Waits until the chunk under the player is indexed and ready, zeroing vertical velocity while
    /// it is missing. Then it scans that column downward for the highest block that is Solid and
    /// has a collider, and puts the player at its x/z center, 2.5 above its base. Chunk-local x and
    /// z come from subtracting the chunk position. If nothing qualifies, the player's own block
    /// height is kept.
    /// </summary>
    public IEnumerator GoToTop()
    {
        //等待当前区块存在
        while (true)
        {
            Vector3i pos = transform.position.ToWorldPosition();
            Vector2i chunkPos = pos.ToChunkPos();
            WeakReference rf;
            if (
                _world.ChunkManager.Index.TryGetValue(chunkPos, out rf))
            {
                Chunk chunk = rf.Target as Chunk;
                if (chunk != null && chunk.Data.Ready)
                {
                    for (int i = Config.ChunkY - 1; i >= 0; i--)
                    {
                        var state = chunk.Data.GetState(pos.x - chunkPos.x, i, pos.z - chunkPos.y);
                        if (
                            state.HasFlag(BlockState.Solid) && !state.HasFlag(BlockState.NoCollider))
                        {
                            pos.y = i;
                            break;
                        }
                    }
                    yield return new WaitForFixedUpdate();
                    transform.position = (Vector3) pos + new Vector3(.5f, 2.5f, .5f);

                    yield break;
                }
                else
                {
                    yield return new WaitForFixedUpdate();
                }
            }
            else
            {
                var velocity = rigidbody.velocity;
                velocity.y = 0;
                rigidbody.velocity = velocity;
            }
            yield return null;
        }
    }

    IEnumerator FirstStart()
    {
        while (true)
        {
            yield return null;
        }
    }

    protected override void FixedUpdate()
    {
        var pos = transform.position.ToWorldPosition();
        // Height is rounded, and the ground is read two blocks lower: y 6.4 gives 6, so block 4 is
        // sampled.
        pos.y = Mathf.RoundToInt(transform.position.y);
        var chunkPos = pos.ToChunkPos();

        WeakReference rf;

        if (
            _world.ChunkManager.Index.TryGetValue(chunkPos, out rf) && rf.IsAlive)
        {
            Chunk c = rf.Target as Chunk;
            // While the chunk is unloaded or not ready, vertical velocity is held at zero and
            // FreezeY is set, so the player cannot fall through missing terrain.
            if (c.Data.Ready)
            {
                FreezeY = false;
                GroundBlock = c.Data.GetBlock(pos.x - chunkPos.x, pos.y - 2, pos.z - chunkPos.y);
                // The walk sound comes from the ground block's definition. An empty name, or one
                // missing from _sounds.clip, clears the clip.
                if (!string.IsNullOrEmpty(Voxel.World.Block.BlockDef.List[GroundBlock].WalkSound))
                {
                    AudioClip clip;

                    if (_sounds.clip.TryGetValue(Voxel.World.Block.BlockDef.List[GroundBlock].WalkSound, out clip))
                    {
                        WalkSoundSource.clip = clip;
                    }
                    else
                    {
                        WalkSoundSource.clip = null;
                    }
                }
                else
                {
                    WalkSoundSource.clip = null;
                }


            }
            else
            {
                Vector3 velocity = rigidbody.velocity;
                velocity.y = 0;
                rigidbody.velocity = velocity;
                GroundBlock = 0;
                FreezeY = true;

            }
        }
        else
        {
            //载入中时不能移动
            Vector3 velocity = rigidbody.velocity;
            velocity.y = 0;
            rigidbody.velocity = velocity;
            GroundBlock = 0;
            FreezeY = true;
        }

        Vector3 p = transform.position;
        // The height is clamped to 0..ChunkY, and UpdatePosition then refreshes Position and Info
        // from the clamped value.
        p.y = Mathf.Clamp(p.y, 0, Config.ChunkY);
        transform.position = p;

        UpdatePosition();
    }

    
    private float _deltaTime;

    public Vector3 lastPos = Vector3.zero;

    private void Update()
    {
        _deltaTime += Time.deltaTime;

        // _deltaTime is never reset, so after the first 1.3 seconds this check runs every frame.
        // Animals and NPCs load on the first check, while lastPos is zero, and again each time the
        // player moves more than AnimalCullDist - 10 from the last load point.
        if (_deltaTime > 1.3f)
        {
            if (lastPos == Vector3.zero || Vector3.Distance(lastPos, transform.position) > AnimalCullDist - 10f)
            {
                ActorManager.CreateAnimals(transform.position);
                ActorManager.LoadNpcs(new Vector2(transform.position.x, transform.position.z), AnimalCullDist - 10f);
                lastPos = transform.position;
            }
        }
        // Applies Area changes from settings or debug commands. _area is updated only after
        // ActorManager succeeds; if it throws, the error is printed and rethrown and _area keeps
        // its old value.
        if (_area != Area)
        {
            _render.Area = Area;
            try
            {
                ActorManager.Add(this, Area);
                ActorManager.UpdateArea();
                _area = Area;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }
    }

    public int GetEarnCoin(int level)
    {
        return level*LevelCoin;
    }

    public int GetEarnGem(int level)
    {
        return level*LevelGem;
    }

    public int GetEarnXp(int level)
    {
        return 0;
    }

    /// <summary>
    /// In guide mode nothing is read, so the fields keep their initial values. Otherwise Info comes
    /// from "Player0", or defaults to type 100 at (0,6,0), and the stats come from their Pref keys,
    /// starting at level 1. Fields are written directly, so no events fire.
    /// </summary>
    public void Load()
    {
        if (UnityWorld.GuideMode)
        {
            return;
        }

        if (Pref.HasKey("Player0"))
        {
            Info = Pref.GetObj<ActorInfo>("Player0");
        }
        else
        {
            Info = new ActorInfo()
            {
                Type = 100,
                Position = new Vector3(0, 6, 0),
                Rotation = Quaternion.identity
            };
        }

        _name = Pref.GetString("Player_Name", "Player");
        _level = Pref.GetInt("Player_Level", 1);
        _exp = Pref.GetInt("Player_Exp", 0);
        _teleport = Pref.GetInt("Player_Teleport", 0);
    }

   

    /// <summary>
    /// Only Info is written here, because the stats are saved by the event handlers as they change.
    /// Guide mode skips this, so the saved player is not overwritten.
    /// </summary>
    public void Save()
    {
        if (UnityWorld.GuideMode)
        {
            return;
        }
        Pref.SetObj("Player0", Info);
    }

    private void OnDestroy()
    {
        Save();
    }
}
