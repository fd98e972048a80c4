// Content of dailyMissionsScene, lotteryScene, collectionScene, shopScene and tutorialKnowHow.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class ScreenContent
{
    public static void Register()
    {
    }
}
