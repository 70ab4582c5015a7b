using System;
using System.Collections.Generic;
using Libs;

/// <summary>
/// The achievements' thresholds and the counters they are measured by. When a counter reaches a
/// threshold, that achievement's Pref key becomes 1 (claimable); AchievementCell pays it and
/// writes 2.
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

    protected override void Awake()
    {
        base.Awake();
        if (Pref.HasKey("Achievement"))
            Data = Pref.GetObj<AchievementData>("Achievement");
    }

    /// <summary>
    /// Marks every threshold reached and not yet claimed, and keeps the counters.
    /// </summary>
    public void Check(int level)
    {
        Mark("PlayFor{0}Hours", PlayHours, (int) (Data.PlayTime / 3600f));
        Mark("Use{0}Blocks", UseBlocks, Data.UseBlock);
        Mark("Finish{0}Buildings", Buildings, Data.FinishBuilding);
        Mark("Have{0}Animals", GetAnimals, Data.PlaceAnimal);
        Mark("LoginFor{0}Days", LoginDays, Data.LoginDay);
        Mark("ArrivalLevel{0}", Levels, level);
        Pref.SetObj("Achievement", Data);
    }

    private static void Mark(string format, List<int> thresholds, int value)
    {
        foreach (var threshold in thresholds)
        {
            string key = string.Format(format, threshold);
            if (value >= threshold && Pref.GetInt(key, 0) == 0)
                Pref.SetInt(key, 1);
        }
    }
}
