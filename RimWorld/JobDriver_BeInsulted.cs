/*
 * Runs the initiator's side of an insult. The pawn walks to the target and waits until both can
 * interact. It walks to the target again, holds the target still while it waits for NuzzleDuration
 * ticks, and then triggers the interaction. The job fails if the target despawns, is null or
 * forbidden, or can no longer be casually interrupted.
 */
using System.Collections.Generic;
using Verse;
using Verse.AI;
using UnityEngine;

namespace RimWorld
{
	public class JobDriver_BeInsulted : JobDriver
	{
		private const int NuzzleDuration = 100;

		protected override IEnumerable<Toil> MakeNewToils ()
		{
			this.FailOnDespawnedNullOrForbidden (TargetIndex.A);
			this.FailOnNotCasualInterruptible (TargetIndex.A);
			yield return Toils_Goto.GotoThing (TargetIndex.A, PathEndMode.Touch);
			yield return Toils_Interpersonal.WaitToBeAbleToInteract (this.pawn);
			// A second approach because the target may have moved during the wait.
			yield return Toils_Goto.GotoThing (TargetIndex.A, PathEndMode.Touch);
			yield return new Toil
			{
				initAction = delegate {
					// The target is frozen for the same 100 ticks the toil delays, so neither pawn
					// drifts away before the interaction.
					PawnUtility.ForceWait ((Pawn)base.CurJob.GetTarget (TargetIndex.A).Thing, JobDriver_BeInsulted.NuzzleDuration, null);
				},
				defaultCompleteMode = ToilCompleteMode.Delay,
				defaultDuration = NuzzleDuration
			};
			yield return new Toil
			{
				initAction = delegate {
					Pawn actor = this.pawn;
					Pawn pawn = (Pawn)actor.CurJob.targetA.Thing;
					actor.interactions.TryInteractWith (pawn, SlaveInteractionDefOf.BeInsulted);
				},
				defaultCompleteMode = ToilCompleteMode.Instant
			};

		}
	}
}
