/*
 * Carries out a pleasure job in toil order: go to the target, wait until both can interact, go to
 * the target again, pin the target for 100 ticks while waiting, then fire the interaction. The job
 * fails if the target becomes despawned, null, forbidden or not casually interruptible.
 */
using System.Collections.Generic;
using Verse;
using Verse.AI;
using UnityEngine;

namespace RimWorld
{
	public class JobDriver_Pleasure : JobDriver
	{
		private const int NuzzleDuration = 100;

		protected override IEnumerable<Toil> MakeNewToils ()
		{
			this.FailOnDespawnedNullOrForbidden (TargetIndex.A);
			this.FailOnNotCasualInterruptible (TargetIndex.A);
			yield return Toils_Goto.GotoThing (TargetIndex.A, PathEndMode.Touch);
			yield return Toils_Interpersonal.WaitToBeAbleToInteract (this.pawn);
			// The target may have moved during the wait, so the pawn paths to it again.
			yield return Toils_Goto.GotoThing (TargetIndex.A, PathEndMode.Touch);
			yield return new Toil
			{
				initAction = delegate {
					// Target and actor both stay still for NuzzleDuration, 100 ticks.
					PawnUtility.ForceWait ((Pawn)base.CurJob.GetTarget (TargetIndex.A).Thing, JobDriver_Pleasure.NuzzleDuration, null);
				},
				defaultCompleteMode = ToilCompleteMode.Delay,
				defaultDuration = NuzzleDuration
			};
			yield return new Toil
			{
				initAction = delegate {
					Pawn actor = this.pawn;
					Pawn pawn = (Pawn)actor.CurJob.targetA.Thing;
					actor.interactions.TryInteractWith (pawn, SlaveInteractionDefOf.Pleasure);
				},
				defaultCompleteMode = ToilCompleteMode.Instant
			};

		}
	}
}
