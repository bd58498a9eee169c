/*
 * Returns a massage job aimed at one random qualifying pawn of the same faction, or null if none
 * qualifies. To qualify, a pawn must be another humanlike pawn within 15 cells, in the same room,
 * on an unforbidden cell, and able to interact casually right now.
 */
using System.Linq;
using Verse;
using Verse.AI;
using RimWorld;

namespace RimWorld
{
	public class JobGiver_Massage : ThinkNode_JobGiver
	{
		private const float MaxNuzzleDistance = 15f;

		protected override Job TryGiveJob (Pawn pawn)
		{
			var list = pawn.Map.mapPawns.SpawnedPawnsInFaction(pawn.Faction);
			Pawn target;
			if (!list.Where(delegate(Pawn p)
			{
				bool result;
				// The pawn itself is excluded first. A candidate in a different room fails even if
				// it is within 15 cells.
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
			return new Job(SlaveJobDefOf.Massage, target)
			{
				locomotionUrgency = LocomotionUrgency.Walk,
				expiryInterval = 3000
			};
		}
	}
}
