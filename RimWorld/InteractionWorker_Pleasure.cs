/*
 * Completes a pleasure interaction. A pleasured memory is added to the recipient, and the
 * initiator may be renamed. Thoughts affect only the recipient, while naming affects only the
 * initiator.
 */
using RimWorld;
using System.Collections.Generic;
using Verse;
using Verse.AI;
using Verse.Sound;

namespace RimWorld
{
	public class InteractionWorker_Pleasure : InteractionWorker
	{
		public override void Interacted (Pawn initiator, Pawn recipient, List<RulePackDef> extraSentencePacks)
		{
			this.AddPleasuredThought (initiator, recipient);
			this.TryGiveName (initiator, recipient);
		}

		private void AddPleasuredThought (Pawn initiator, Pawn recipient)
		{
			Thought_Memory thought_Memory = (Thought_Memory)ThoughtMaker.MakeThought (SlaveThoughtDefOf.Pleasured);
			recipient.needs.mood.thoughts.memories.TryGainMemory (thought_Memory, null);
		}

		/// <summary>
		/// An initiator that already has a non-numerical name is never renamed. Otherwise
		/// Rand.Value in [0,1) is compared with nameOnNuzzleChance, so a chance of 1 always
		/// renames.
		/// </summary>
		private void TryGiveName (Pawn initiator, Pawn recipient)
		{
			if ((initiator.Name == null || initiator.Name.Numerical) && Rand.Value < initiator.RaceProps.nameOnNuzzleChance) {
				// The old label is read before the new name is assigned so the message can quote
				// it.
				string value = (initiator.Name == null) ? initiator.LabelIndefinite () : initiator.Name.ToStringFull;
				initiator.Name = PawnBioAndNameGenerator.GeneratePawnName (initiator, NameStyle.Full, null);
				// The message is shown only when the recipient belongs to the player's faction.
				if (recipient.Faction == Faction.OfPlayer) {
					Messages.Message ("MessagePleasuredPawnGaveNameTo".Translate (recipient, value, initiator.Name.ToStringFull), initiator, MessageSound.Standard);
				}
			}
		}
	}
}
