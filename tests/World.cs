/*
 * Gives each test class a fresh game and 30 x 30 map, loading the Defs only once per process. It
 * also supplies helpers that spawn pawns and things, with optional designations, and advance the
 * game one tick at a time.
 */
using System;
using RimWorld;
using Verse;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A new game with a 30 x 30 map, on the stand-in's and the mod's Defs, loaded once as the host does.</summary>
public abstract class World
{
    /// <summary>
    /// Static, so it is shared by all test classes; this shared state is why the assembly attribute
    /// disables parallel test runs.
    /// </summary>
    private static bool loaded;
    protected readonly Game game;
    protected Map map;

    protected World()
    {
        if (!loaded)
            DefLoader.Load(AppContext.BaseDirectory);
        loaded = true;
        game = new Game();
        map = new Map(30);
    }

    protected static Faction Outlanders => Find.FactionManager.FirstFactionOfDef(DefDatabase<FactionDef>.GetNamed("Outlanders"));

    /// <summary>
    /// Pawns default to the player's faction when none is given.
    /// </summary>
    protected Pawn AddPawn(string kind, int x, int z, Faction faction = null) =>
        (Pawn)Add(PawnGenerator.GeneratePawn(new PawnGenerationRequest(DefDatabase<PawnKindDef>.GetNamed(kind), faction ?? Faction.OfPlayer)), x, z);

    protected Thing Add(string def, int x, int z, params string[] designations)
    {
        ThingDef thingDef = DefDatabase<ThingDef>.GetNamed(def);
        // The concrete class follows the def: plant defs get a Plant, building defs a Building,
        // and anything else a plain Thing, so callers can cast the result.
        Thing thing = thingDef.plant != null ? new Plant() : thingDef.building != null ? new Building() : new Thing();
        thing.def = thingDef;
        // Designations are registered on the manager before the thing is spawned.
        foreach (string designation in designations)
            map.designationManager.allDesignations.Add(new Designation { target = thing, def = DefDatabase<DesignationDef>.GetNamed(designation) });
        return Add(thing, x, z);
    }

    protected void Tick(int ticks)
    {
        for (int i = 0; i < ticks; i++)
            game.Tick();
    }

    /// <summary>
    /// Every spawn gets a random rotation.
    /// </summary>
    private Thing Add(Thing thing, int x, int z) => GenSpawn.Spawn(thing, new IntVec3(x, z), map, Rot4.Random);
}
