/*
 * Checks that a mounted pawn, left to tick, leaves the map and is replaced on its cell by a
 * separate rider and horse. The rider keeps the mounted pawn's faction, ages, name and trackers,
 * while the horse takes its health tracker and has no faction. The theory calls the dismount giver
 * directly for each tier and reads the result from the map's pawns.
 */
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;
using Xunit;

public class DothrakiTests : World
{
    [Fact]
    public void MountedDothrakiDismountsThroughItsThinkTree()
    {
        Pawn mounted = AddPawn("Dothraki2_Mounted", 10, 10, Outlanders);
        // Captures the tracker references before any ticking, so the later assertions can compare
        // the rider's and horse's trackers against the mounted pawn's originals.
        var (name, jobs, health, relations, training, records, skills, settings) =
            (mounted.Name, mounted.jobs, mounted.health, mounted.relations, mounted.training, mounted.records, mounted.skills, mounted.playerSettings);

        // Ticks one in-game hour (2500 ticks) at a time, for at most 100 hours, and stops as soon
        // as the mounted pawn is no longer spawned.
        for (int hour = 0; hour < 100 && mounted.Spawned; hour++)
            Tick(2500);

        Assert.True(mounted.Destroyed);
        Pawn rider = Assert.Single(map.things.OfType<Pawn>(), p => p.kindDef == DothrakiPawnKindDefOf.Dothraki2_Unmounted);
        Pawn horse = Assert.Single(map.things.OfType<Pawn>(), p => p.kindDef == DothrakiPawnKindDefOf.Dothraki2_Horse);
        Assert.Equal(mounted.Position, rider.Position);
        Assert.Equal(mounted.Position, horse.Position);
        Assert.Same(Outlanders, rider.Faction);
        Assert.Null(horse.Faction);
        Assert.Equal(mounted.ageTracker.AgeBiologicalYears, rider.ageTracker.AgeBiologicalYears);
        Assert.Equal(mounted.ageTracker.AgeChronologicalYears, rider.ageTracker.AgeChronologicalYears);
        Assert.Equal((name, jobs, relations, training, records, skills, settings), (rider.Name, rider.jobs, rider.relations, rider.training, rider.records, rider.skills, rider.playerSettings));
        Assert.Same(health, horse.health);
        Assert.Same(MentalStateDefOf.Manhunter, rider.mindState.mentalStateHandler.CurStateDef);
    }

    [Theory]
    [InlineData(1, 1, false)]
    [InlineData(4, 2, true)]
    [InlineData(5, 2, false)]
    [InlineData(6, 3, false)]
    public void EachTierDismountsOntoItsHorseAndOnlyNonPlayerRidersTurnManhunter(int tier, int horseTier, bool player)
    {
        AddPawn($"Dothraki{tier}_Mounted", 10, 10, player ? Faction.OfPlayer : Outlanders);

        // The giver returns no job; the dismount is a side effect of the call, and the following
        // lines read it from the map.
        Assert.False(new JobGiver_DisgracingDothraki().TryIssueJobPackage(map.things.OfType<Pawn>().Single(), default).IsValid);

        // The rider must come first in the map's list and the horse second, and the horse tier
        // differs from the rider tier in most rows, e.g. tier 5 dismounts onto a Dothraki2_Horse.
        Assert.Equal(new[] { $"Dothraki{tier}_Unmounted", $"Dothraki{horseTier}_Horse" }, map.things.OfType<Pawn>().Select(p => p.kindDef.defName));
        // Player riders stay calm and other riders enter a mental state, so InMentalState must be
        // the opposite of player.
        Assert.NotEqual(player, map.things.OfType<Pawn>().First().InMentalState);
    }
}
