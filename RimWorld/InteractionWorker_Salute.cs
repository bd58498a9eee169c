/*
 * Applies a salute interaction. The recipient gains a saluted memory, and the initiator gets a
 * chance at a generated full name if it has none or only a numerical one.
 */
using RimWorld;
using System.Collections.Generic;
using Verse;
using Verse.AI;
using Verse.Sound;

namespace RimWorld
{
	public class InteractionWorker_Salute : InteractionWorker
	{
		public override void Interacted (Pawn initiator, Pawn recipient, List<RulePackDef> extraSentencePacks)
		{
			this.AddSalutedThought (initiator, recipient);
			this.TryGiveName (initiator, recipient);
		}

		private void AddSalutedThought (Pawn initiator, Pawn recipient)
		{
			Thought_Memory thought_Memory = (Thought_Memory)ThoughtMaker.MakeThought (SlaveThoughtDefOf.Saluted);
			recipient.needs.mood.thoughts.memories.TryGainMemory (thought_Memory, null);
		}

		private void TryGiveName (Pawn initiator, Pawn recipient)
		{
			// Both conditions must hold. For example, a numerically named initiator with a chance
			// of 0.25 that rolls 0.3 keeps its name.
			if ((initiator.Name == null || initiator.Name.Numerical) && Rand.Value < initiator.RaceProps.nameOnNuzzleChance) {
				// Captured before the rename so the message can show the old name next to the new
				// one.
				string value = (initiator.Name == null) ? initiator.LabelIndefinite () : initiator.Name.ToStringFull;
				initiator.Name = PawnBioAndNameGenerator.GeneratePawnName (initiator, NameStyle.Full, null);
				// Non-player recipients are still renamed, but no message is shown.
				if (recipient.Faction == Faction.OfPlayer) {
					Messages.Message ("MessageSalutedPawnGaveNameTo".Translate (recipient, value, initiator.Name.ToStringFull), initiator, MessageSound.Standard);
				}
			}
		}
	}
}
