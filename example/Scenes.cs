// The build settings and the Resources folder: the scenes by name and build index, and the data
// assets the code loads by path.
using System;
using Landfall.TABG;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    // The game scenes LoadGameScene loads, by game mode (BattleRoyale by build index 1).
    public static readonly string[] GameScenes = { "BattleRoyale", "Brawl_Network", "DevTest", "TABG_CS", "Deception_Network" };

    public static void Register()
    {
        SceneManager.RegisterScene(MainMenuScene.Name, 0, MainMenuScene.Build);
        for (int i = 0; i < GameScenes.Length; i++)
        {
            SceneManager.RegisterScene(GameScenes[i], i + 1, GameScene.Build);
        }
        foreach (Type type in new[] { typeof(LootDatabase), typeof(CarDatabase), typeof(CurseDatabase), typeof(TABGMaterialDatabase),
            typeof(ClientInformation), typeof(TABGLootPresetDatabase), typeof(TABGColourDatabase) })
        {
            Resources.Register(type.Name, ScriptableObject.CreateInstance(type));
        }
    }
}
