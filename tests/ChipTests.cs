/*
 * Checks that building the Chip mod patches three stubbed game methods with Harmony and changes
 * their results only for pawns carrying the StrangeChip hediff. The static constructor patches
 * once for all tests.
 */
using System.Linq;
using HarmonyLib;
using RimWorld;
using Verse;
using Xunit;

public class ChipTests
{
    static readonly ThingDef Human = new ThingDef();
    static readonly HediffDef ChipDef = new HediffDef { defName = "StrangeChip" };

    /// <summary>
    /// Adds the def before building Chip, in the same order Main uses.
    /// </summary>
    static ChipTests()
    {
        DefDatabase<HediffDef>.Add(ChipDef);
        new Chip(new ModContentPack());
    }

    static Pawn Carrier()
    {
        var pawn = new Pawn(Human);
        pawn.health.hediffSet.hediffs.Add(ChipDef);
        return pawn;
    }

    [Fact]
    public void ModStartPatchesTheThreeGameMethods()
    {
        // Sorting by name makes the check independent of the order of patching.
        var patched = new Harmony("garronex.StrangeChip").GetPatchedMethods().Select(method => method.Name).OrderBy(name => name);
        Assert.Equal(new[] { "GetPartnerInMyBed", "SecondaryLovinChanceFactor", "TryGiveJob" }, patched);
    }

    [Fact]
    public void CarrierAndItsOwnRaceAttractFully()
    {
        Pawn carrier = Carrier(), other = new Pawn(Human);
        // The stub alone gives 0.5 here, so 1 in either direction means a carrier on either side
        // counts. Two plain humans keep 0.5.
        Assert.Equal(1f, carrier.relations.SecondaryLovinChanceFactor(other));
        Assert.Equal(1f, other.relations.SecondaryLovinChanceFactor(carrier));
        Assert.Equal(0f, carrier.relations.SecondaryLovinChanceFactor(new Pawn(new ThingDef())));
        Assert.Equal(0.5f, other.relations.SecondaryLovinChanceFactor(new Pawn(Human)));
    }

    [Fact]
    public void CarrierFindsTheOtherPawnInItsMultiSlotBed()
    {
        Pawn carrier = Carrier(), partner = new Pawn(Human);
        new Building_Bed { SleepingSlotsCount = 2, CurOccupants = { carrier, partner } };
        // The stub always returns null, so getting the partner back proves the patch ran.
        Assert.Same(partner, LovePartnerRelationUtility.GetPartnerInMyBed(carrier));
    }

    [Fact]
    public void TryGiveJobEndsTheCooldownOfCarrierAndPartner()
    {
        Pawn carrier = Carrier(), partner = new Pawn(Human), plain = new Pawn(Human);
        new Building_Bed { SleepingSlotsCount = 2, CurOccupants = { carrier, partner } };
        carrier.mindState.canLovinTick = partner.mindState.canLovinTick = plain.mindState.canLovinTick = 5000;
        // TicksGame stays 0, so the stub would refuse a 5000 cooldown. The patch gives a job and
        // sets both bedmates to -120, while the chipless pawn keeps 5000.
        Assert.NotNull(new JobGiver_DoLovin().TryGiveJob(carrier));
        new JobGiver_DoLovin().TryGiveJob(plain);
        Assert.Equal(new[] { -120, -120, 5000 }, new[] { carrier, partner, plain }.Select(pawn => pawn.mindState.canLovinTick));
    }
}
