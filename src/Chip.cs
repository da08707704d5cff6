/*
 * Creates a Harmony instance when the game constructs the mod and applies every patch class in the
 * assembly, logging either success or the exception message.
 */
using System;
using Verse;
using HarmonyLib;

public class Chip : Mod
{
    private const string HarmonyId = "garronex.StrangeChip";

    public Chip(ModContentPack content) : base(content)
    {
        Log.Message("[ModLoadCheck] Starting Mod Constructor for " + content.Name + ".");

        try
        {
            var harmony = new Harmony(HarmonyId);
            
            // 尝试以最广义的自动模式挂载所有 Patch 类
            harmony.PatchAll();
            
            Log.Message("[ModLoadCheck] Harmony PatchAll() executed successfully. Waiting for Patch class to load...");
        }
        catch (Exception ex)
        {
            // Failure is only logged, so the mod keeps loading without its patches.
            Log.Error("[ModLoadCheck] CRITICAL ERROR: Harmony initialization failed! " + ex.Message);
        }
    }
}
