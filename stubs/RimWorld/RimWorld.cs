// Stand-in for the game's Assembly-CSharp, not the game: what the mod calls, and Main as the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using RimWorld;
using Verse;
using Verse.AI;

static class Program
{
    static void Main(string[] args)
    {
        string folder = args.Length > 0 ? args[0] : ".", defs = Path.Combine(folder, "Defs");
        string[] files = Directory.Exists(defs) ? Directory.GetFiles(defs, "*.xml", SearchOption.AllDirectories) : new string[0];
        foreach (XElement def in files.SelectMany(file => XDocument.Load(file).Descendants("HediffDef")))
        {
            DefDatabase<HediffDef>.Add(new HediffDef { defName = (string)def.Element("defName") });
        }
        var content = new ModContentPack { Name = (string)XDocument.Load(Path.Combine(folder, "About/About.xml")).Root.Element("name") };
        foreach (Type type in Assembly.LoadFrom(Path.Combine(folder, "Assemblies/StrangeChip.dll")).GetTypes().Where(t => t.IsSubclassOf(typeof(Mod))))
        {
            Activator.CreateInstance(type, content);
        }

        Pawn carrier = new Pawn(new ThingDef()), partner = new Pawn(carrier.def);
        carrier.health.hediffSet.hediffs.Add(DefDatabase<HediffDef>.GetNamed("StrangeChip"));
        new Building_Bed { SleepingSlotsCount = 2, CurOccupants = { carrier, partner } };
        carrier.mindState.canLovinTick = partner.mindState.canLovinTick = 100;
        Log.Message($"Attraction to own race {carrier.relations.SecondaryLovinChanceFactor(partner)}, other race {carrier.relations.SecondaryLovinChanceFactor(new Pawn(new ThingDef()))}");
        Log.Message($"Bed partner found: {LovePartnerRelationUtility.GetPartnerInMyBed(carrier) == partner}, job given: {new JobGiver_DoLovin().TryGiveJob(carrier) != null}, cooldowns at tick 0: {carrier.mindState.canLovinTick}, {partner.mindState.canLovinTick}");
    }
}

namespace Verse
{
    public abstract class Mod { public Mod(ModContentPack content) { } }

    public class ModContentPack { public string Name { get; set; } }

    public static class Log
    {
        public static void Message(string text) => Console.WriteLine(text);
        public static void Error(string text) => Console.WriteLine(text);
    }

    public class Def { public string defName; }
    public class ThingDef : Def { }
    public class HediffDef : Def { }

    public static class DefDatabase<T> where T : Def
    {
        private static readonly List<T> defs = new List<T>();
        public static void Add(T def) => defs.Add(def);
        /// <summary>
        /// errorOnFail is ignored here, so a missing name returns null silently, unlike the game,
        /// which also logs an error.
        /// </summary>
        public static T GetNamed(string defName, bool errorOnFail = true) => defs.Find(def => def.defName == defName);
    }

    public class TickManager { public int TicksGame { get; set; } }

    public static class Find { public static TickManager TickManager { get; } = new TickManager(); }

    public class HediffSet
    {
        public List<HediffDef> hediffs = new List<HediffDef>();
        public bool HasHediff(HediffDef def) => hediffs.Contains(def);
    }

    public class Pawn_HealthTracker { public HediffSet hediffSet = new HediffSet(); }

    public class Pawn
    {
        public ThingDef def;
        public Pawn_HealthTracker health = new Pawn_HealthTracker();
        public Pawn_MindState mindState = new Pawn_MindState();
        public Pawn_RelationsTracker relations;
        public Pawn(ThingDef def) { this.def = def; relations = new Pawn_RelationsTracker(this); }
    }
}

namespace Verse.AI
{
    public class Pawn_MindState { public int canLovinTick; }
    public class Job { }
}

namespace RimWorld
{
    public class Pawn_RelationsTracker
    {
        private Pawn pawn;
        public Pawn_RelationsTracker(Pawn pawn) => this.pawn = pawn;
        /// <summary>
        /// For two distinct pawns of one def this stub returns a fixed 0.5, unlike the game, which
        /// works the factor out from age, gender and traits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public float SecondaryLovinChanceFactor(Pawn otherPawn) => otherPawn == pawn || otherPawn.def != pawn.def ? 0f : 0.5f;
    }

    public class Building_Bed
    {
        public static readonly List<Building_Bed> All = new List<Building_Bed>();
        public Building_Bed() => All.Add(this);
        public int SleepingSlotsCount { get; set; }
        public List<Pawn> CurOccupants { get; } = new List<Pawn>();
    }

    public static class RestUtility
    {
        public static Building_Bed CurrentBed(Pawn pawn) => Building_Bed.All.Find(bed => bed.CurOccupants.Contains(pawn));
    }

    public static class LovePartnerRelationUtility
    {
        /// <summary>
        /// This stub always returns null, unlike the game, which returns a lover sharing the pawn's
        /// multi-slot bed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pawn GetPartnerInMyBed(Pawn pawn) => null;
    }

    public class JobGiver_DoLovin
    {
        /// <summary>
        /// Unlike the game's, this returns a Job with no partner or bed as its target.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Job TryGiveJob(Pawn pawn)
        {
            int now = Find.TickManager.TicksGame;
            Pawn partner = pawn.mindState.canLovinTick > now ? null : LovePartnerRelationUtility.GetPartnerInMyBed(pawn);
            return partner == null || partner.mindState.canLovinTick > now ? null : new Job();
        }
    }
}
