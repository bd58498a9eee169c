// Stand-in for the host game's RimWorld API: factions, incidents, letters, drop pods, plants,
// thoughts, interactions and the host's own [DefOf] classes.
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;
using Verse.AI;

namespace RimWorld;

[DefOf]
public static class FactionDefOf
{
    public static FactionDef PlayerColony;
}

[DefOf]
public static class LetterDefOf
{
    public static LetterDef BadNonUrgent;
}

[DefOf]
public static class MentalStateDefOf
{
    public static MentalStateDef Manhunter;
}

[DefOf]
public static class ThingDefOf
{
    public static ThingDef CollapsedRocks;
    public static ThingDef ActiveDropPod;
    public static ThingDef ChunkSlagSteel;
}

[DefOf]
public static class JobDefOf
{
    public static JobDef Clean;
    public static JobDef Flick;
    public static JobDef CutPlant;
    public static JobDef Mine;
    public static JobDef Harvest;
    public static JobDef RearmTrap;
    public static JobDef Wait;
}

[DefOf]
public static class DesignationDefOf
{
    public static DesignationDef Flick;
    public static DesignationDef CutPlant;
    public static DesignationDef HarvestPlant;
    public static DesignationDef RearmTrap;
    public static DesignationDef Mine;
}

public class FactionDef : Def
{
    public bool isPlayer;
}

public class Faction
{
    public FactionDef def;

    public static Faction OfPlayer => Find.FactionManager.AllFactions.First(f => f.def.isPlayer);

    public override string ToString() => def.label ?? def.defName;
}

public class FactionManager
{
    public readonly List<Faction> AllFactions = new List<Faction>();

    public Faction FirstFactionOfDef(FactionDef facDef) => AllFactions.FirstOrDefault(f => f.def == facDef);
}

public class IncidentDef : Def
{
    public Type workerClass;
    private IncidentWorker worker;

    public IncidentWorker Worker => worker ??= (IncidentWorker)Activator.CreateInstance(workerClass);
}

public class IncidentParms
{
    public Map target;
}

public abstract class IncidentWorker
{
    public abstract bool TryExecute(IncidentParms parms);
}

public record Letter(string label, string text, LetterDef def, TargetInfo lookTargets);

public class LetterStack
{
    public readonly List<Letter> letters = new List<Letter>();

    /// <summary>
    /// This stub only appends the letter to the list, which the program reads back; the host game's
    /// LetterStack also shows it on screen.
    /// </summary>
    public void ReceiveLetter(string label, string text, LetterDef textLetterDef, TargetInfo lookTargets) =>
        letters.Add(new Letter(label, text, textLetterDef, lookTargets));
}

public static class DropCellFinder
{
    public static IntVec3 TradeDropSpot(Map map) =>
        map.AllCells.Where(c => map.ThingsAt(c).Count == 0).OrderBy(c => c.DistanceToSquared(map.Center)).First();
}

public class ActiveDropPodInfo
{
    public readonly List<Thing> innerContainer = new List<Thing>();
    public int openDelay;
    public bool leaveSlag;

    public Thing SingleContainedThing
    {
        set
        {
            innerContainer.Clear();
            innerContainer.Add(value);
        }
    }
}

/// <summary>A landed pod: after its open delay it sets its contents down on its cell and is gone, leaving slag if asked.</summary>
public class ActiveDropPod : Thing
{
    public ActiveDropPodInfo Contents;

    public override void Tick()
    {
        if (--Contents.openDelay > 0)
            return;
        IntVec3 cell = Position;
        Map map = Map;
        Destroy();
        foreach (Thing thing in Contents.innerContainer)
            GenSpawn.Spawn(thing, cell, map, Rot4.Random);
        if (Contents.leaveSlag)
            GenSpawn.Spawn(new Thing { def = ThingDefOf.ChunkSlagSteel }, cell, map, Rot4.Random);
    }
}

public static class DropPodUtility
{
    /// <summary>
    /// This stub spawns the pod at once; the host game's MakeDropPodAt first spawns an incoming
    /// skyfaller that falls before becoming the pod.
    /// </summary>
    public static void MakeDropPodAt(IntVec3 c, Map map, ActiveDropPodInfo info) =>
        GenSpawn.Spawn(new ActiveDropPod { def = ThingDefOf.ActiveDropPod, Contents = info }, c, map, Rot4.Random);
}

public static class PawnBioAndNameGenerator
{
    private static readonly string[] Syllables = { "ar", "do", "ka", "hel", "mi", "ro", "sa", "te", "var", "zo" };

    public static Name GeneratePawnName(Pawn pawn, NameStyle style = NameStyle.Full, string forcedLastName = null)
    {
        string Word()
        {
            string word = string.Concat(Enumerable.Range(0, Rand.Range(2, 4)).Select(_ => Syllables[Rand.Range(0, Syllables.Length)]));
            return char.ToUpperInvariant(word[0]) + word.Substring(1);
        }
        return new Name(Word() + " " + (forcedLastName ?? Word()));
    }
}

public class PlantProperties
{
    public float harvestYield;
    public bool crop;

    public bool Harvestable => harvestYield > 0f;
}

public enum PlantLifeStage { Growing, Mature }

public class Plant : Thing
{
    public float Growth;

    public PlantLifeStage LifeStage => Growth >= 1f ? PlantLifeStage.Mature : PlantLifeStage.Growing;

    public bool IsCrop => def.plant.crop;
}

public static class PawnUtility
{
    public static void ForceWait(Pawn pawn, int ticks, Thing faceTarget = null) =>
        pawn.jobs.StartJob(pawn, new Job(JobDefOf.Wait, faceTarget) { expiryInterval = ticks });

    /// <summary>
    /// This stub checks only that the pawn is spawned and not in a mental state, and it ignores
    /// twoWayInteraction; the host game's check looks at more, such as whether the pawn is awake.
    /// </summary>
    public static bool CanCasuallyInteractNow(this Pawn p, bool twoWayInteraction = false) => p.Spawned && !p.InMentalState;
}

public static class Toils_Interpersonal
{
    public static Toil WaitToBeAbleToInteract(Pawn pawn)
    {
        var toil = new Toil { defaultCompleteMode = ToilCompleteMode.Never };
        toil.tickAction = () =>
        {
            if (pawn.CanCasuallyInteractNow())
                pawn.jobs.curDriver.ReadyForNextToil();
        };
        return toil;
    }
}

public class ThoughtDef : Def
{
    public Type thoughtClass;
}

public class Thought
{
    public ThoughtDef def;
}

public class Thought_Memory : Thought
{
    public Pawn otherPawn;
}

public static class ThoughtMaker
{
    public static Thought MakeThought(ThoughtDef def)
    {
        var thought = (Thought)Activator.CreateInstance(def.thoughtClass);
        thought.def = def;
        return thought;
    }
}

public class Pawn_NeedsTracker
{
    public readonly Need_Mood mood = new Need_Mood();
}

public class Need_Mood
{
    public readonly ThoughtHandler thoughts = new ThoughtHandler();
}

public class ThoughtHandler
{
    public readonly MemoryThoughtHandler memories = new MemoryThoughtHandler();
}

public class MemoryThoughtHandler
{
    public readonly List<Thought_Memory> Memories = new List<Thought_Memory>();

    /// <summary>
    /// This stub always appends; the host game's handler can merge the thought into a matching
    /// memory or refuse it at the def's stack limit.
    /// </summary>
    public void TryGainMemory(Thought_Memory newThought, Pawn otherPawn = null)
    {
        newThought.otherPawn = otherPawn;
        Memories.Add(newThought);
    }
}

public class InteractionDef : Def
{
    public Type workerClass;
    private InteractionWorker worker;

    public InteractionWorker Worker => worker ??= (InteractionWorker)Activator.CreateInstance(workerClass);
}

public abstract class InteractionWorker
{
    public abstract void Interacted(Pawn initiator, Pawn recipient, List<RulePackDef> extraSentencePacks);
}

public class Pawn_InteractionsTracker
{
    private readonly Pawn pawn;

    public Pawn_InteractionsTracker(Pawn pawn) => this.pawn = pawn;

    public bool TryInteractWith(Pawn recipient, InteractionDef intDef)
    {
        intDef.Worker.Interacted(pawn, recipient, new List<RulePackDef>());
        return true;
    }
}
