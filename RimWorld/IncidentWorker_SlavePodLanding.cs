/*
 * Generates one male pawn of the Unsullied kind for the player colony faction, sends a letter
 * pointing at the map's trade drop spot, and drops the pawn there in a pod. The pawn is generated
 * before the pod is made, so the pod can hold it, and it is put in the player's faction only after
 * the pod exists. The method returns true whenever it runs to completion.
 */
using RimWorld;
using Verse;
using Verse.AI;

namespace RimWorld
{
    public class IncidentWorker_SlavePodLanding : IncidentWorker
    {
        private const float FogClearRadius = 4.5f;

        private DefMap<TrainableDef, int> steps = new DefMap<TrainableDef, int>();

        public override bool TryExecute(IncidentParms parms)
	{
		Map map = (Map)parms.target;
		IntVec3 dropSpot = DropCellFinder.TradeDropSpot(map);
		Faction faction = Find.FactionManager.FirstFactionOfDef(FactionDefOf.PlayerColony);
		PawnKindDef slavePodKind = UnsulliedPawnKindDefOf.Unsullied;
		// Arguments are positional, so any change must follow the PawnGenerationRequest
		// constructor order; gender is fixed to Male.
		PawnGenerationRequest request = new PawnGenerationRequest (slavePodKind, faction, PawnGenerationContext.PlayerStarter, -1, false, false, false, false, true, false, 1f, false, true, true, false, false, null, null, null, Gender.Male, null, null);
		Pawn pawn = PawnGenerator.GeneratePawn (request);
		string letterLabel = "LetterLabelRefugeePodCrash".Translate ();
		string letterText = "RefugeePodCrash".Translate ();
		Find.LetterStack.ReceiveLetter (letterLabel, letterText, LetterDefOf.BadNonUrgent, new TargetInfo (dropSpot, map, false));
		// The pod carries only the generated pawn, opens after a 180-tick delay and leaves slag.
		DropPodUtility.MakeDropPodAt (dropSpot, map, new ActiveDropPodInfo {
			SingleContainedThing = pawn,
			openDelay = 180,
			leaveSlag = true
                });
		pawn.SetFaction (Faction.OfPlayer, null);
		return true;
	}
    }
}
