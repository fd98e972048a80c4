/*
 * Runs an automated AI-versus-AI benchmark on one map. Heroes are drawn from the characters
 * category two at a time, and each fight lasts 30 seconds. Every half second the fps, camera zoom,
 * particle counts and managed memory are pushed to the Benchmark charts. Start must run first,
 * because it fills the hero list, subscribes the FPS callback and creates the chart parameters
 * that Update writes to by name.
 */
using System.Collections.Generic;
using static DataManager.ConfigDataManager;
using UnityEngine;

public class BenchmarkManager : BaseSingletonObject
{
    private const string MAP_NAME = "Map_01_01";
    private const float FIGHT_TIME = 30;
    private const float FPS_MEASURE_TRESHOLD = 0.5f;

    private float fpsMeasureTimer;
    private float fightTimer;
    private bool benchmarkStarted;
    private bool lastFight;
    private List<CollectibleItem> herosList;
    private int herosIndex;
    private List<float> currentFightFPSList;
    private Benchmark benchmark;
    public void Start()
    {
        herosIndex = 0;
        fpsMeasureTimer = 0;
        lastFight = false;
        currentFightFPSList = new List<float>();
        // Every FPS value the performance manager reports is kept until ShowAverageFPS clears the
        // list at the end of a fight.
        Singleton.PerformanceManager.onCurrentFPS = (fps) =>
        {
            currentFightFPSList.Add(fps);
        };
        
        herosList = Singleton.DataManager.ConfigManager.Viewer.GetItemListFromCategoryByName("characters");

        Singleton.DebugManager.SetGodMode(true);
        StartSceneWithCharacters(GetCharacterId(), GetCharacterId());
        
        benchmark = GameObject.FindObjectOfType<Benchmark>();
        benchmark.AddParameter("fps", 0.0f, 80.0f, 60f, Color.blue);
        benchmark.AddParameter("camera zoom", 0.0f, FIGHT_TIME, 60f, Color.red);
        benchmark.AddParameter("particles sys", 0.0f, 100.0f, 60f, Color.magenta);
        benchmark.AddParameter("particles", 0.0f, 1000.0f, 60f, Color.green);
        benchmark.AddParameter("GC mem", 0.0f, 100.0f, 60f, Color.white);
    }

    public void ShowAverageFPS()
    {
        float sum = 0;

        foreach (float fps in currentFightFPSList)
        {
            sum += fps;
        }

        sum = sum / currentFightFPSList.Count;
        currentFightFPSList.Clear();
    }

    public bool IsStarted()
    {
        return benchmarkStarted;
    }

    public void Stop()
    {
        benchmarkStarted = false;
    }

    public void Update()
    {
        if (benchmarkStarted)
        {
            fpsMeasureTimer += Time.deltaTime;

            if (fpsMeasureTimer > FPS_MEASURE_TRESHOLD)
            {
                // The fps comes from the single frame that crosses the half-second mark; it is not
                // averaged over the interval.
                float fps = 1.0f / Time.deltaTime;
                benchmark.SetValue("fps", fps);
                benchmark.SetValue("camera zoom", GameObject.Find("MainCamera").GetComponent<Camera>().orthographicSize);
                benchmark.SetValue("particles sys", Singleton.DebugManager.DebugParticleCounter.GetMainParticleSystemCount());
                benchmark.SetValue("particles", Singleton.DebugManager.DebugParticleCounter.GetParticlesCount());
                // GetTotalMemory(true) forces a collection before measuring, and integer division
                // by 1048576 gives whole megabytes; e.g. 5,500,000 bytes gives 5.
                benchmark.SetValue("GC mem", System.GC.GetTotalMemory(true) / 1048576);
                fpsMeasureTimer = 0;
            }

            fightTimer += Time.deltaTime;
            if (fightTimer >= FIGHT_TIME)
            {
                ShowAverageFPS();
                // Starting the next scene resets both timers, so this branch runs once per fight;
                // after the last fight, Stop halts all sampling.
                if (!lastFight)
                {
                    benchmark.Reset();
                    StartSceneWithCharacters(GetCharacterId(), GetCharacterId());
                }
                else
                {
                    Stop();
                }
            }
        }

    }

    /// <summary>
    /// Each call consumes one hero, and lastFight is set only when the index reaches the count
    /// exactly. With 3 heroes the fights are (0,1) then (2,0); with 2 heroes the first fight is
    /// already the last.
    /// </summary>
    private string GetCharacterId()
    {
        // The draw wraps to the start of the list, so with an odd count the final character is
        // paired with the first.
        string id = herosList[herosIndex % herosList.Count].collectibleId;
        herosIndex++;
        if (herosIndex == herosList.Count)
        {
            lastFight = true;
        }
        return id;
    }

    private void StartSceneWithCharacters(string firstCharacterId, string secondCharacterId)
    {
        Singleton.GameManager.BenchmarkMatchSetup(GameManager.GameMode.AI_VS_AI, MAP_NAME, firstCharacterId, secondCharacterId);
        fightTimer = 0;
        fpsMeasureTimer = 0;
        benchmarkStarted = true;
    }
}
