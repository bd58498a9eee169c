/*
 * Picks a random nearby humanlike pawn of the same faction and returns a walking Salute job aimed
 * at it, or null when no pawn qualifies.
 */
using System.Collections.Generic;
using System.Linq;
using Verse;
using Verse.AI;
using RimWorld;

namespace RimWorld
{
    public class JobGiver_Salute : ThinkNode_JobGiver
    {
        private const float MaxNuzzleDistance = 15f;

        protected override Job TryGiveJob(Pawn pawn)
        {
            List<Pawn> allPawnsSpawned = pawn.Map.mapPawns.SpawnedPawnsInFaction(pawn.Faction);
            Pawn target;
            // A candidate must be another humanlike pawn within 15 cells horizontally, in the same
            // room, on a cell not forbidden to this pawn, and able to interact casually.
            if (!((from p in allPawnsSpawned
                   where p != pawn && p.RaceProps.Humanlike && p.Position.InHorDistOf(pawn.Position, MaxNuzzleDistance) && pawn.GetRoom(RegionType.Set_Passable) == p.GetRoom(RegionType.Set_Passable) && !p.Position.IsForbidden(pawn) && p.CanCasuallyInteractNow(false)
                   select p).TryRandomElement(out target)))
            {
                return null;
            }
            // The job expires after 3000 ticks.
            return new Job(SlaveJobDefOf.Salute, target)
            {
                locomotionUrgency = LocomotionUrgency.Walk,
                expiryInterval = 3000
            };
        }
    }
}
