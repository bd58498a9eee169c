/*
 * Drives a salute. The pawn reaches the target, waits until they can interact, and reaches the
 * target again. The target is then held for 100 ticks, and the interaction fires at the end. Fail
 * conditions end the job if the target despawns, is null or forbidden, or cannot be casually
 * interrupted.
 */
using System.Collections.Generic;
using Verse;
using Verse.AI;
using UnityEngine;

namespace RimWorld
{
	public class JobDriver_Salute : JobDriver
	{
		private const int NuzzleDuration = 100;

		protected override IEnumerable<Toil> MakeNewToils ()
		{
			this.FailOnDespawnedNullOrForbidden (TargetIndex.A);
			this.FailOnNotCasualInterruptible (TargetIndex.A);
			yield return Toils_Goto.GotoThing (TargetIndex.A, PathEndMode.Touch);
			yield return Toils_Interpersonal.WaitToBeAbleToInteract (this.pawn);
			// Repeated because the target may have wandered while the actor waited.
			yield return Toils_Goto.GotoThing (TargetIndex.A, PathEndMode.Touch);
			yield return new Toil
			{
				initAction = delegate {
					// The target's forced wait matches the toil's 100-tick delay.
					PawnUtility.ForceWait ((Pawn)base.CurJob.GetTarget (TargetIndex.A).Thing, JobDriver_Salute.NuzzleDuration, null);
				},
				defaultCompleteMode = ToilCompleteMode.Delay,
				defaultDuration = NuzzleDuration
			};
			yield return new Toil
			{
				initAction = delegate {
					Pawn actor = this.pawn;
					Pawn pawn = (Pawn)actor.CurJob.targetA.Thing;
					actor.interactions.TryInteractWith (pawn, SlaveInteractionDefOf.Salute);
				},
				defaultCompleteMode = ToilCompleteMode.Instant
			};

		}
	}
}
