/*
 * Chooses a random nearby pawn from the same faction as the target of a be-insulted job, or
 * returns null when no pawn qualifies. Candidates must be other humanlike pawns within 15
 * horizontal cells, in the same room, on a cell not forbidden to the pawn, and able to interact
 * casually now.
 */
using System.Linq;
using Verse;
using Verse.AI;
using RimWorld;

namespace RimWorld
{
	public class JobGiver_BeInsulted : ThinkNode_JobGiver
	{
		private const float MaxNuzzleDistance = 15f;

		protected override Job TryGiveJob (Pawn pawn)
		{
			var list = pawn.Map.mapPawns.SpawnedPawnsInFaction(pawn.Faction);
			Pawn target;
			if (!list.Where(delegate(Pawn p)
			{
				bool result;
				// Because of short-circuit evaluation, a pawn 20 cells away is rejected before its
				// room is looked up.
				if (p != pawn && p.RaceProps.Humanlike && p.Position.InHorDistOf(pawn.Position, MaxNuzzleDistance) && pawn.GetRoom(RegionType.Set_Passable) == p.GetRoom(RegionType.Set_Passable) && !p.Position.IsForbidden(pawn))
				{
					result = p.CanCasuallyInteractNow(false);
				}
				else
				{
					result = false;
				}
				return result;
			}).TryRandomElement(out target))
			{
				return null;
			}
			// The job is walked to, with an expiryInterval of 3000.
			return new Job(SlaveJobDefOf.BeInsulted, target)
			{
				locomotionUrgency = LocomotionUrgency.Walk,
				expiryInterval = 3000
			};
		}
	}
}
