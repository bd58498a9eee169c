/*
 * Drives a massage job. The pawn approaches, waits until interaction is possible, and approaches
 * again. Then both pawns stay in place for 250 ticks before the interaction fires. The same fail
 * conditions on the target apply throughout.
 */
using System.Collections.Generic;
using Verse;
using Verse.AI;
using UnityEngine;

namespace RimWorld
{
	public class JobDriver_Massage : JobDriver
	{
		private const int NuzzleDuration = 250;

		protected override IEnumerable<Toil> MakeNewToils ()
		{
			this.FailOnDespawnedNullOrForbidden (TargetIndex.A);
			this.FailOnNotCasualInterruptible (TargetIndex.A);
			yield return Toils_Goto.GotoThing (TargetIndex.A, PathEndMode.Touch);
			yield return Toils_Interpersonal.WaitToBeAbleToInteract (this.pawn);
			// Repeated because the target can move while the actor waits to be able to interact.
			yield return Toils_Goto.GotoThing (TargetIndex.A, PathEndMode.Touch);
			yield return new Toil
			{
				initAction = delegate {
					// The forced wait on the target matches the toil's own 250-tick delay.
					PawnUtility.ForceWait ((Pawn)base.CurJob.GetTarget (TargetIndex.A).Thing, JobDriver_Massage.NuzzleDuration, null);
				},
				defaultCompleteMode = ToilCompleteMode.Delay,
				defaultDuration = NuzzleDuration
			};
			yield return new Toil
			{
				initAction = delegate {
					Pawn actor = this.pawn;
					Pawn pawn = (Pawn)actor.CurJob.targetA.Thing;
					// The interaction is attempted only after the delay toil ends, and this toil
					// finishes at once.
					actor.interactions.TryInteractWith (pawn, SlaveInteractionDefOf.Massage);
				},
				defaultCompleteMode = ToilCompleteMode.Instant
			};

		}
	}
}
