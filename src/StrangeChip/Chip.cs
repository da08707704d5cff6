/*
 * Three Harmony prefixes change romance behaviour for pawns that carry the hediff def named
 * StrangeChip. The relations patch fixes the lovin chance factor at 1 between a carrier and
 * another pawn of the same race def. The lovin job patch resets the ready tick of the carrier and
 * of the partner that the bed patch finds. For carriers, the bed patch returns any other occupant
 * of their current multi-slot bed. Each prefix leaves the game's behaviour unchanged when that def
 * is not loaded.
 */
using Verse;
using Verse.AI;
using RimWorld;
using HarmonyLib;

namespace StrangeChip{
    [HarmonyPatch(typeof(Pawn_RelationsTracker))]
    [HarmonyPatch("SecondaryLovinChanceFactor")]
    public static class Chip_Patch
    {
        public static bool Prefix(Pawn otherPawn, ref float __result, Pawn_RelationsTracker __instance)
        {
            // The tracked pawn is read from the tracker's private field by reflection on every
            // call.
            Pawn pawn = AccessTools.Field(typeof(Pawn_RelationsTracker), "pawn").GetValue(__instance) as Pawn;
            if (pawn == null)
            {
                return true;
            }

            HediffDef hediffDef = DefDatabase<HediffDef>.GetNamed("StrangeChip", false);
            if (hediffDef == null)
            {
                return true;
            }

            bool pawnHasChip = pawn.health.hediffSet.HasHediff(hediffDef);
            bool otherPawnHasChip = otherPawn.health.hediffSet.HasHediff(hediffDef);

            // Either side having the chip is enough, but both must share a race def, and a pawn
            // paired with itself is excluded.
            if ((pawnHasChip||otherPawnHasChip) && pawn.def == otherPawn.def && pawn != otherPawn)
            { 
                __result = 1f; // 强制最大幅度提升求爱质量
                return false; // 拦截原执行逻辑
            }
            return true;
        }
    }

    [HarmonyPatch(typeof(JobGiver_DoLovin))]
    [HarmonyPatch("TryGiveJob")]
    public static class DoLovin_Patch
    {
        public static void Prefix(Pawn pawn)
        {
            HediffDef hediffDef = DefDatabase<HediffDef>.GetNamed("StrangeChip", false);
            if (hediffDef == null || !pawn.health.hediffSet.HasHediff(hediffDef))
            {
                return;
            }
            // Moves the lovin ready tick 120 ticks into the past, so at tick 5000 it becomes 4880.
            pawn.mindState.canLovinTick = Find.TickManager.TicksGame - 120;
            // This call goes through the patched GetPartnerInMyBed below.
            Pawn partnerInMyBed = LovePartnerRelationUtility.GetPartnerInMyBed(pawn);
            if (partnerInMyBed != null)
            {
                partnerInMyBed.mindState.canLovinTick = Find.TickManager.TicksGame - 120;
            }
                        
        }
    }

    [HarmonyPatch(typeof(LovePartnerRelationUtility))]
    [HarmonyPatch("GetPartnerInMyBed")]
    public static class GetPartnerInMyBed_Patch
    {
        public static bool Prefix(Pawn pawn, ref Pawn __result)
        {
            HediffDef hediffDef = DefDatabase<HediffDef>.GetNamed("StrangeChip", false);
            if (hediffDef == null)
            {
                return true;
            }
            if (!pawn.health.hediffSet.HasHediff(hediffDef))
            {
                return true;
            }
            Building_Bed bed = RestUtility.CurrentBed(pawn);
            // A missing bed or a single-slot bed yields no partner and skips the original method.
            if (bed == null || bed.SleepingSlotsCount <= 1)
            {
                __result = null;
                return false;
            }
            // The first occupant other than the carrier is returned, whatever relation the two
            // have.
            foreach (Pawn occupant in bed.CurOccupants)
            {
                if (occupant != pawn)
                {
                    __result = occupant;
                    return false;
                }
            }
            __result = null;
            return false;
        }
    }
}
