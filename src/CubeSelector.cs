/*
 * Turns clicks and holds on a selected block into world edits: removing that block, or placing a
 * block, plant or animal in the neighbouring cell at Position + Direct. Awake fetches the shared
 * UnityWorld and routes the InteractAble select, click and hold callbacks to OnSelect, OnClick and
 * OnHold. OnClick hands placement to UseItem, which picks AddBlock, AddPlant or AddAnimal from the
 * held item's type string. The static EnableClick and EnableHold flags switch the handlers off for
 * every selector at once, and the static events fire after each successful placement.
 */
using UnityEngine;
using System.Collections.Generic;
using Voxel.World;
using Libs;
using Libs.Unity.Attributes;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(InteractAble))]
[RequireComponent(typeof(AudioSource))]
public class CubeSelector : YcBehaviour
{
    /// <summary>
    /// Raised with no arguments only after the item was consumed and the world or actors were
    /// changed.
    /// </summary>
    public static event System.Action PlantAdded;
    public static event System.Action BlockAdded;
    public static event System.Action AnimalAdded;
    public static bool FixedPosition;
    [MonoBean]
    private BuildingManager _buildingManager;
    [MonoBean]
    private ActorManager _actorManager;
    [MonoBean]
    private Sounds _sounds;
    [MonoBean]
    private YesNoDialog _dialog;
    
    private AudioSource _source;
    /// <summary>
    /// Static, so every selector shares one world reference; only an Awake that finds it null looks
    /// it up.
    /// </summary>
    private static UnityWorld _world;

    public AudioClip RemoveBlockSound;

    /// <summary>
    /// The setter also moves the transform to the cell centre, so writing _position directly would
    /// leave the selector drawn at the old cell.
    /// </summary>
    public Voxel.Math.Vector3i Position
    {
        get
        {
            return _position;
        }
        set
        {
            _position = value;
            transform.position = GameUtils.ToBlockCenter(value);
        }
    }

    /// <summary>
    /// Offset from the selected cell to the placement cell, e.g. Position (3,4,5) with Direct
    /// (0,1,0) places at (3,5,5).
    /// </summary>
    public Voxel.Math.Vector3i Direct;
    private Voxel.Math.Vector3i _position;

    

    protected override void Awake()
    {
        base.Awake();
        if (_world == null)
        {
            _world = YcBehaviour.Root.GetComponentInChildren<UnityWorld>();
        }
        InteractAble interact = GetComponent<InteractAble>();
        _source = GetComponent<AudioSource>();
        interact.SelectAction += OnSelect;
        interact.ClickAction += OnClick;
        interact.HoldAction += OnHold;
    }

    private void PlayRemoveSound(UnityWorld unityWorld, UnityWorld.BlockEvent blockEvent)
    {
        _source.PlayOneShot(RemoveBlockSound);
    }

    /// <summary>
    /// Blocks flagged LivingTool are ignored, and plant cells react only when they are trunks. A
    /// finished building asks for confirmation before removal, while an unfinished one takes this
    /// cell back as still to be built. A non-plant block is removed at once, with a sound and daily
    /// quest credit. The result is false on every path.
    /// </summary>
    public bool OnHold(GameObject player, int index)
    {
        if (!EnableHold)
        {
            return false;
        }
        BlockState state = _world.State[_position];
        if (state.HasFlag(BlockState.LivingTool))
        {
            return false;
        }

        if (state.HasFlag(BlockState.Plant))
        {
            if (state.HasFlag(BlockState.Trunk))
            {
                BuildingInstance building = _buildingManager.Find(_position);
                if (building.Finish)
                {
                    // Removal happens only inside the confirmation callback, not when the dialog
                    // opens.
                    _dialog.Show("Remove?", () => _buildingManager.Remove(building), null);
                }
                else
                {
                    building.BuildingCubes.Add(_position);
                    building.RestBlocks++;
                    // Overwriting the state drops the Trunk flag, so a later hold on this cell no
                    // longer enters the building branch.
                    _world.State[_position] = BlockState.Plant | BlockState.BottomPlant | BlockState.Interactive;
                }
            }
        }
        else
        {
            _source.PlayOneShot(RemoveBlockSound);
            _world.RemoveBlock(_position.x, _position.y, _position.z);
            SingletonScript<DailyQuest>.Instance.RecoverBlock();
        }

        return false;
    }

    public bool OnSelect(GameObject player, int index)
    {
        return false;
    }

    public static bool EnableClick = true;
    public static bool EnableHold = true;

    /// <summary>
    /// Non-trunk plant cells return false with no action. Only index 0 acts: an empty hand removes
    /// the block and any other item goes to UseItem. Other indices return true and do nothing.
    /// </summary>
    public bool OnClick(GameObject player, int index)
    {
        if (!EnableClick)
        {
            return false;
        }
        Equip equip = player.GetComponent<Equip>();
        BlockState state = _world.State[_position];
        if (state.HasFlag(BlockState.Plant) && !state.HasFlag(BlockState.Trunk))
        {
            return false;
        }
        if (index == 0)
        {
            // Reference comparison against the shared Item.Hand instance that Item.FromString
            // returns for empty hands.
            if (equip.OnHandItem == Item.Hand)
            {
                _source.PlayOneShot(RemoveBlockSound);
                _world.RemoveBlock(_position.x, _position.y, _position.z);
                SingletonScript<DailyQuest>.Instance.RecoverBlock();
            }
            else
            {
                UseItem(player.GetComponent<Player>(), equip);
            }
            return true;
        }
        return true;
    }

    private void UseItem(Player player, Equip equip)
    {
        // A "Block" item that is not a BlockItem at runtime, a "Torch", or an unknown type places
        // nothing.
        switch (equip.OnHandItem.Info.Type)
        {
            case "Block":
                if (equip.OnHandItem is BlockItem)
                {
                    AddBlock(player, (BlockItem)equip.OnHandItem, _position + Direct);
                }
                break;
            case "Plant":
                AddPlant(player, equip.OnHandItem, _position + Direct);
                break;
            case "Animal":
                AddAnimal(player, equip.OnHandItem, _position + Direct);
                break;
            case "Torch":
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Refuses to place when the cell below carries BottomPlant, so a plant cannot sit on a plant
    /// base. Otherwise the cell's block id and state are both taken from the BlockDef entry chosen
    /// by MetaInfo.
    /// </summary>
    private void AddPlant(Player player,Item item, Voxel.Math.Vector3i pos)
    {
        BlockState below = _world.State[pos + Voxel.Math.Vector3i.Down];
        if (below.HasFlag(BlockState.BottomPlant))
        {
            return;
        }
        int block = item.Info.MetaInfo;
        if (item.Use(player))
        {
            _world.Block[pos] = block;
            _world.State[pos] = Voxel.World.Block.BlockDef.List[block].State;
            if (PlantAdded != null)
            {
                PlantAdded();
            }
        }
    }

    private void AddBlock(Player player, BlockItem item, Voxel.Math.Vector3i pos)
    {
        //标识块与块重叠
        var putSound = Voxel.World.Block.BlockDef.List[item.Info.MetaInfo].PutSound;
        if (!string.IsNullOrEmpty(putSound))
        {
            try
            {
                // A missing clip name throws here; the exception is logged along with the name,
                // and placement still goes ahead.
                _source.PlayOneShot(_sounds.clip[putSound]);
            }
            catch (System.Exception ex)
            {
                MyDebuger.Debuger.Log(putSound);
                MyDebuger.Debuger.LogError(ex);
            }
        }
        else
        {
            // Blocks whose definition has no put sound fall back to the "put_stone" clip.
            _source.PlayOneShot(_sounds.clip["put_stone"]);
        }
        // The sound above plays before these checks, so it is heard even when placement is refused
        // because the player overlaps the cell or the cell is not empty (0).
        Bounds PosBounds = GameUtils.ToBounds(pos);
        if (!player.GetComponent<Collider>().bounds.Intersects(PosBounds)
            && _world.Block[_position + Direct] == 0)
        {
            if (item.Use(player.GetComponent<Player>()))
            {
                
                // The cast keeps only the low 8 bits, e.g. MetaInfo 300 becomes 44.
                byte block = (byte)item.Info.MetaInfo;
                _world.AddBlock(pos, block);
                if (BlockAdded != null)
                {
                    BlockAdded();
                }
            }
        }
    }

    private void AddAnimal(Player player, Item item, Voxel.Math.Vector3i pos)
    {
        if (item.Use(player))
        {
            // There is no occupancy check here, so the animal spawns at pos whatever is already in
            // that cell.
            _actorManager.AddPrefab(pos, item.Info.MetaInfoStr, false);
            if (AnimalAdded != null)
            {
                AnimalAdded();
            }
        }
    }
}
