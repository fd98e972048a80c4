// Content of mainMenuScene, every map scene (one builder for all map ids), and the fighter, weapon, booster and balloon prefabs.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class WorldContent
{
    public static void Register()
    {
    }
}
