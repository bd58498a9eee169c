// The start: plays the host's part. It loads the stand-in's and the mod's Defs, makes a map with
// a player colony and a mounted rider of another faction, fires the slave pod landing through its
// IncidentDef, ticks the game for six in-game hours and prints what happened.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;

// Drives one scripted game from setup to report. Loading comes first because the Game constructor
// makes one faction per loaded FactionDef. The Game must exist before the Map, whose constructor
// adds itself to Game.Current's maps so that Game.Tick reaches its things. The tick loop then
// watches each pawn's current Job, and the report reads the letter stack, the game's messages and
// each pawn's memories.
DefLoader.Load(AppContext.BaseDirectory);
var game = new Game();
var map = new Map(30);
Faction outlanders = Find.FactionManager.FirstFactionOfDef(DefDatabase<FactionDef>.GetNamed("Outlanders"));

Pawn AddPawn(string kind, Faction faction, int x, int z) =>
    (Pawn)GenSpawn.Spawn(PawnGenerator.GeneratePawn(new PawnGenerationRequest(DefDatabase<PawnKindDef>.GetNamed(kind), faction)), new IntVec3(x, z), map, Rot4.Random);
// Sets def before spawning, since SpawnAt reads def.passable to mark the map's regions dirty; the
// designation, if any, goes straight into the manager's list.
T Add<T>(T thing, string def, int x, int z, DesignationDef designation = null) where T : Thing
{
    thing.def = DefDatabase<ThingDef>.GetNamed(def);
    GenSpawn.Spawn(thing, new IntVec3(x, z), map, Rot4.Random);
    if (designation != null)
        map.designationManager.allDesignations.Add(new Designation { target = thing, def = designation });
    return thing;
}

AddPawn("Unsullied", Faction.OfPlayer, 10, 10);
AddPawn("Unsullied", Faction.OfPlayer, 12, 11);
AddPawn("Colonist", Faction.OfPlayer, 11, 13);
AddPawn("Dothraki3_Mounted", outlanders, 25, 25);
Add(new Thing(), "Filth_Dirt", 8, 12);
Add(new Thing(), "Filth_Dirt", 13, 9);
Add(new Building(), "PowerSwitch", 6, 6, DesignationDefOf.Flick);
Add(new Plant(), "Corn", 20, 8, DesignationDefOf.CutPlant);
// Growth 1 makes this corn Mature, as LifeStage needs Growth >= 1, and it gets no designation,
// unlike the corn beside it.
Add(new Plant { Growth = 1f }, "Corn", 21, 8);
Add(new Building(), "SpikeTrap", 5, 18, DesignationDefOf.RearmTrap);
Add(new Building(), "Rock", 2, 2, DesignationDefOf.Mine);
Add(new Building(), "Rock", 2, 3);
Console.WriteLine("Pawns at the start: " + string.Join(", ", map.things.OfType<Pawn>().Select(p => $"{p} ({p.kindDef.defName}, {p.Faction})")));

IncidentDef incident = DefDatabase<IncidentDef>.GetNamed("SlavePodLanding");
// Worker makes the def's workerClass once and caches it; the printed value is whatever TryExecute
// returns.
Console.WriteLine($"{incident.label}: {incident.Worker.TryExecute(new IncidentParms { target = map })}");

// Each pawn's first job of each kind is printed as it starts; the rest are counted.
var lastJobs = new Dictionary<Pawn, Job>();
var firstJobs = new HashSet<(Pawn, JobDef)>();
var jobCounts = new Dictionary<string, int>();
for (int tick = 0; tick < 6 * 2500; tick++)
{
    game.Tick();
    // A job counts as started when its Job object differs from the last one seen for that pawn, so
    // a fresh job of the same def counts again; pawns with no job are skipped.
    foreach (Pawn pawn in map.things.OfType<Pawn>().Where(p => p.CurJob != null && lastJobs.GetValueOrDefault(p) != p.CurJob))
    {
        lastJobs[pawn] = pawn.CurJob;
        jobCounts[pawn.CurJob.def.defName] = jobCounts.GetValueOrDefault(pawn.CurJob.def.defName) + 1;
        if (firstJobs.Add((pawn, pawn.CurJob.def)))
            Console.WriteLine($"[{Find.TickManager.TicksGame}] {pawn} starts {pawn.CurJob}");
    }
}
Console.WriteLine("Jobs started: " + string.Join(", ", jobCounts.Select(c => $"{c.Key} x{c.Value}")));

foreach (Letter letter in Find.LetterStack.letters)
    Console.WriteLine($"Letter ({letter.def}) at {letter.lookTargets.Cell}: {letter.label}: {letter.text}");
foreach (string message in game.messages)
    Console.WriteLine($"Message: {message}");
foreach (Pawn pawn in map.things.OfType<Pawn>())
{
    // Memories are grouped by def, so three memories of one def print as a single entry ending in
    // x3.
    string memories = string.Join(", ", pawn.needs.mood.thoughts.memories.Memories.GroupBy(m => m.def).Select(g => $"{g.Key} x{g.Count()}"));
    Console.WriteLine($"{pawn} ({pawn.kindDef.defName}, {pawn.gender}, {pawn.Faction?.ToString() ?? "no faction"}) at {pawn.Position}" +
        (pawn.InMentalState ? $", {pawn.mindState.mentalStateHandler.CurStateDef}" : "") + $"; memories: {(memories == "" ? "none" : memories)}");
}
Console.WriteLine("Things left: " + string.Join(", ", map.things.Where(t => t is not Pawn).Select(t => $"{t} at {t.Position}")));
