/*
 * Checks each slave work giver against targets on a tiny map. Given a suitable thing, the giver
 * returns its job def aimed at that thing. Given nothing, an unspawned pawn, or only unsuitable
 * things, it returns no job. The clean-filth giver is also checked for its ten-cell reach.
 */
using System;
using RimWorld;
using Verse;
using Verse.AI;
using Xunit;

public class WorkGiverTests : World
{
    /// <summary>
    /// The clean-filth giver comes first, and the unspawned-pawn check skips it by slicing from
    /// index 1.
    /// </summary>
    private static readonly Type[] Givers =
    {
        typeof(JobGiver_SlaveCleanFilth), typeof(JobGiver_SlaveFlick), typeof(JobGiver_SlaveCutPlant),
        typeof(JobGiver_SlaveMine), typeof(JobGiver_SlavePlantHarvest), typeof(JobGiver_SlaveRearmTrap),
    };

    // A 3 x 3 map, so that the givers' random samples of the pawn's region find what is there.
    public WorkGiverTests() => map = new Map(3);

    private static Job Give(Type giver, Pawn pawn) => ((ThinkNode)Activator.CreateInstance(giver)).TryIssueJobPackage(pawn, default).Job;

    [Theory]
    [InlineData(typeof(JobGiver_SlaveCleanFilth), "Filth_Dirt", null, "Clean")]
    [InlineData(typeof(JobGiver_SlaveFlick), "PowerSwitch", "Flick", "Flick")]
    [InlineData(typeof(JobGiver_SlaveCutPlant), "Corn", "CutPlant", "CutPlant")]
    [InlineData(typeof(JobGiver_SlaveMine), "Rock", "Mine", "Mine")]
    [InlineData(typeof(JobGiver_SlavePlantHarvest), "Corn", "HarvestPlant", "Harvest")]
    [InlineData(typeof(JobGiver_SlaveRearmTrap), "SpikeTrap", "RearmTrap", "RearmTrap")]
    public void GiverGivesItsJobOnTheTarget(Type giver, string thing, string designation, string jobDef)
    {
        Pawn pawn = AddPawn("Colonist", 0, 0);
        // Filth needs no designation; every other target is placed with the designation its giver
        // looks for.
        Thing target = designation == null ? Add(thing, 1, 2) : Add(thing, 1, 2, designation);

        Job job = Give(giver, pawn);

        Assert.Equal(jobDef, job.def.defName);
        Assert.Same(target, job.targetA.Thing);
    }

    [Fact]
    public void GiversGiveNothingWithoutASuitableTarget()
    {
        Pawn pawn = AddPawn("Colonist", 0, 0);
        foreach (Type giver in Givers)
            Assert.Null(Give(giver, pawn));
        // Built directly and never spawned, so this pawn has no map or position.
        var unspawned = new Pawn { def = pawn.def, kindDef = pawn.kindDef };
        foreach (Type giver in Givers[1..])
            Assert.Null(Give(giver, unspawned));

        // Each thing is unsuitable: a switch designated for cutting rather than flicking,
        // collapsed rocks marked for mining, undesignated rock, undesignated corn at half growth,
        // and a switch marked for rearming.
        Add("PowerSwitch", 1, 2, "CutPlant");
        Add("CollapsedRocks", 2, 1, "Mine");
        Add("Rock", 1, 1);
        ((Plant)Add("Corn", 2, 2)).Growth = 0.5f;
        Add("PowerSwitch", 0, 2, "RearmTrap");
        foreach (Type giver in Givers)
            Assert.Null(Give(giver, pawn));
    }

    [Fact]
    public void FilthIsCleanedOnlyWithinTenCells()
    {
        // Replaces the tiny map with a 30 x 30 one so that distances beyond ten cells exist.
        map = new Map(30);
        Pawn pawn = AddPawn("Colonist", 0, 0);
        // Filth 11 cells away is out of reach, while filth at (6, 8) is exactly 10 cells away by
        // straight-line distance and is taken.
        Add("Filth_Dirt", 0, 11);
        Assert.Null(Give(typeof(JobGiver_SlaveCleanFilth), pawn));

        Thing near = Add("Filth_Dirt", 6, 8);
        Assert.Same(near, Give(typeof(JobGiver_SlaveCleanFilth), pawn).targetA.Thing);
    }
}
