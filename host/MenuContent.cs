// Content of battleGUIScene, gameModeChooseScene, MatchPrepareScene, KOTHPrepareScene and missionsScene.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class MenuContent
{
    public static void Register()
    {
    }
}
