/*
 * Keeps running totals of a few game statistics in memory, starting from the values stored in the
 * player's profile. InitInternal turns each stored stat into a GameStat, and ChangeStatValue adds
 * to a total, creating a zero entry on first use. SaveStats writes every total back to the
 * profile. It runs when a scene closes in its END phase.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatsManager : BaseSingletonObject {


    /// <summary>
    /// Stat kinds. __STATS_COUNT is last, so its value equals the number of stat kinds before it,
    /// four.
    /// </summary>
    public enum EStatType
    {
        PIZZA_KILL,
        FLAME_KILL,
        FLY_TIME,
        LOTTERY_TIME,

        __STATS_COUNT
    }

    public List<GameStat> gameStats;

    /// <summary>
    /// In-memory copy of one profile stat, with its type name parsed into an EStatType.
    /// </summary>
    public class GameStat
    {
        public EStatType statType;
        public float statValue;

        public GameStat(DataManager.ProfileDataManager.SimpleStat statData)
        {
            // The parse ignores case, so "fly_time" gives FLY_TIME. A name that matches no member
            // makes Enum.Parse throw.
            statType = (EStatType)System.Enum.Parse(typeof(EStatType), statData.statType, true);
            statValue = statData.statValue;
        }
    }

    /// <summary>
    /// Copies every stored profile stat into gameStats and then subscribes to scene closes.
    /// Duplicate types in the profile become separate entries, and GetStat returns the first of
    /// them.
    /// </summary>
    protected override void InitInternal()
    {
        base.InitInternal();
        gameStats = new List<GameStat>();

        for (int i = 0; i < Singleton.DataManager.ProfileManager.Viewer.GetStatList().Count; i++)
        {
            GameStat tmpStat = new GameStat(Singleton.DataManager.ProfileManager.Viewer.GetStatList()[i]);
            gameStats.Add(tmpStat);
        }

        Singleton.ScenesManager.OnSceneClose += OnSceneClose;
    }

    protected override void DeinitInternal()
    {
        // The handler is removed only while the singleton is still valid.
        if (Singleton.IsValid)
        {
            Singleton.ScenesManager.OnSceneClose -= OnSceneClose;
        }
        base.DeinitInternal();
    }

    /// <summary>
    /// Saves only at the END phase, so totals changed since the last END are lost if the program
    /// stops first.
    /// </summary>
    void OnSceneClose(ScenesManager.ESceneType sceneType,
                      ScenesManager.LevelStatePhase phase)
    {
        if (phase == ScenesManager.LevelStatePhase.END)
        {
            SaveStats();
        }
    }

    /// <summary>
    /// Adds valueDiff, which may be negative, to the stat's total. For example, FLY_TIME at 3 plus
    /// 1.5 gives 4.5.
    /// </summary>
    public void ChangeStatValue(EStatType statType, float valueDiff)
    {
        GetStat(statType).statValue += valueDiff;
    }

    /// <summary>
    /// Returns the first entry with a matching type. If there is none, it builds a new entry with
    /// value 0, taking the type name from the config, adds it, and looks it up again.
    /// </summary>
    GameStat GetStat(EStatType statType)
    {
        for (int i = 0; i < gameStats.Count; i++)
        {
            if (gameStats[i].statType == statType)
            {
                return gameStats[i];
            }
        }

        DataManager.ProfileDataManager.SimpleStat stat = new DataManager.ProfileDataManager.SimpleStat();
        DataManager.ConfigDataManager.SimpleStat configStat = Singleton.DataManager.ConfigManager.Viewer.GetStatDataFromConfig(statType);
        stat.statType = configStat.statType;
        stat.statValue = 0;
        gameStats.Add(new GameStat(stat));

        return gameStats.Find(x => x.statType == statType);
    }

    /// <summary>
    /// Writes each total to the profile under its enum name, for example "PIZZA_KILL".
    /// </summary>
    public void SaveStats()
    {
        for (int i = 0; i < gameStats.Count; i++)
        {
            Singleton.DataManager.ProfileManager.Writer.SetStatValue(gameStats[i].statType.ToString(), gameStats[i].statValue);
        }
    }
}
