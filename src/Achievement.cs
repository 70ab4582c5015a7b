using System;
using System.Collections.Generic;
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;

/// <summary>
/// The achievements' thresholds and the counters they are measured by, counted from the game's
/// events. When a counter reaches a threshold, that achievement's Pref key becomes 1 (claimable);
/// AchievementCell pays it and writes 2.
/// </summary>
public class Achievement : YcBehaviour
{
    public List<int> PlayHours = new List<int> {1, 5, 10};
    public List<int> UseBlocks = new List<int> {100, 1000, 10000};
    public List<int> Buildings = new List<int> {1, 5, 20};
    public List<int> GetAnimals = new List<int> {1, 5, 20};
    public List<int> LoginDays = new List<int> {3, 7, 30};
    public List<int> Levels = new List<int> {5, 10, 20};

    [Serializable]
    public class AchievementData
    {
        public int PlaceAnimal;
        public int UseBlock;
        public int FinishBuilding;
        public int LoginDay;
        public float PlayTime;
    }

    public AchievementData Data = new AchievementData();

    [MonoBean]
    private Player _player;
    [MonoBean]
    private BuildingManager _buildingManager;

    protected override void Awake()
    {
        base.Awake();
        if (Pref.HasKey("Achievement"))
            Data = Pref.GetObj<AchievementData>("Achievement");
    }

    void Start()
    {
        CubeSelector.BlockAdded += AddBlock;
        CubeSelector.AnimalAdded += AddAnimal;
        _buildingManager.OnFinish += building => { Data.FinishBuilding++; Check(); };
        _player.LevelChanged += level => Check();
        Check();
    }

    void AddBlock() { Data.UseBlock++; Check(); }

    void AddAnimal() { Data.PlaceAnimal++; Check(); }

    /// <summary>
    /// Play time is counted every frame and checked once a minute.
    /// </summary>
    void Update()
    {
        int minute = (int) Data.PlayTime / 60;
        Data.PlayTime += Time.deltaTime;
        if ((int) Data.PlayTime / 60 != minute) Check();
    }

    void OnDestroy()
    {
        CubeSelector.BlockAdded -= AddBlock;
        CubeSelector.AnimalAdded -= AddAnimal;
        Pref.SetObj("Achievement", Data);
    }

    /// <summary>
    /// Marks every threshold reached and not yet claimed, keeps the counters, and tells the badge
    /// when one became claimable.
    /// </summary>
    public void Check()
    {
        bool marked = Mark("PlayFor{0}Hours", PlayHours, (int) (Data.PlayTime / 3600f))
            | Mark("Use{0}Blocks", UseBlocks, Data.UseBlock)
            | Mark("Finish{0}Buildings", Buildings, Data.FinishBuilding)
            | Mark("Have{0}Animals", GetAnimals, Data.PlaceAnimal)
            | Mark("LoginFor{0}Days", LoginDays, Data.LoginDay)
            | Mark("ArrivalLevel{0}", Levels, _player.Level);
        Pref.SetObj("Achievement", Data);
        if (marked) EventManager.Instance.Post("ClickAchievement");
    }

    private static bool Mark(string format, List<int> thresholds, int value)
    {
        bool marked = false;
        foreach (var threshold in thresholds)
        {
            string key = string.Format(format, threshold);
            if (value >= threshold && Pref.GetInt(key, 0) == 0)
            {
                Pref.SetInt(key, 1);
                marked = true;
            }
        }
        return marked;
    }
}
