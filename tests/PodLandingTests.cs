/*
 * Runs the SlavePodLanding incident and checks its letter text, def and look target at the trade
 * drop spot. It then checks that exactly one male Unsullied player pawn appears on that cell after
 * 180 ticks and not before.
 */
using System.Linq;
using RimWorld;
using Verse;
using Xunit;

public class PodLandingTests : World
{
    [Fact]
    public void LandsAMaleUnsulliedColonistAtTheLettersCell()
    {
        IncidentDef incident = DefDatabase<IncidentDef>.GetNamed("SlavePodLanding");
        IntVec3 dropSpot = DropCellFinder.TradeDropSpot(map);

        Assert.True(incident.Worker.TryExecute(new IncidentParms { target = map }));

        Letter letter = Assert.Single(Find.LetterStack.letters);
        Assert.Equal("Pod landed", letter.label);
        Assert.Equal("A drop pod has come down near the colony. Someone is inside.", letter.text);
        Assert.Same(LetterDefOf.BadNonUrgent, letter.def);
        Assert.Equal(new TargetInfo(dropSpot, map), letter.lookTargets);
        // No pawn exists after 179 ticks; the pawn appears on the 180th.
        Tick(179);
        Assert.Empty(map.things.OfType<Pawn>());
        Tick(1);
        Pawn pawn = Assert.Single(map.things.OfType<Pawn>());
        Assert.Equal(dropSpot, pawn.Position);
        Assert.Equal(Gender.Male, pawn.gender);
        Assert.Same(UnsulliedPawnKindDefOf.Unsullied, pawn.kindDef);
        Assert.Same(Faction.OfPlayer, pawn.Faction);
    }
}
