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
        // The patch this build ships, dated the day it runs so its notes count as new.
        PatchNotes notes = ScriptableObject.CreateInstance<PatchNotes>();
        notes.name = "PN_CurrentPatch";
        notes.HeaderText = "WHAT'S NEW";
        notes.PatchTimestamp = DateTime.UtcNow.ToString("o");
        notes.Notes = new[] { "New items in the thrift shop", "Monthly leaderboards" };
        Resources.Register(notes.name, notes);
        ClientInformation info = ScriptableObject.CreateInstance<ClientInformation>();
        info.m_LatestPatchNotes = notes;
        Resources.Register(nameof(ClientInformation), info);
    }
}
