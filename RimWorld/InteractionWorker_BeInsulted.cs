/*
 * Resolves a finished insult interaction in two steps. The recipient gains a be-insulted memory.
 * The initiator may then receive a generated full name, but only if it has no name or only a
 * numerical one.
 */
using RimWorld;
using System.Collections.Generic;
using Verse;
using Verse.AI;
using Verse.Sound;

namespace RimWorld
{
	public class InteractionWorker_BeInsulted : InteractionWorker
	{
		public override void Interacted (Pawn initiator, Pawn recipient, List<RulePackDef> extraSentencePacks)
		{
			this.AddBeInsultedThought (initiator, recipient);
			this.TryGiveName (initiator, recipient);
		}

		private void AddBeInsultedThought (Pawn initiator, Pawn recipient)
		{
			Thought_Memory thought_Memory = (Thought_Memory)ThoughtMaker.MakeThought (SlaveThoughtDefOf.BeInsulted);
			recipient.needs.mood.thoughts.memories.TryGainMemory (thought_Memory, null);
		}

		/// <summary>
		/// The chance of renaming is the initiator race's nameOnNuzzleChance: at 0.1, about one
		/// eligible call in ten renames. The old label or name is captured before it is
		/// overwritten, so the message can show both the old and the new name.
		/// </summary>
		private void TryGiveName (Pawn initiator, Pawn recipient)
		{
			if ((initiator.Name == null || initiator.Name.Numerical) && Rand.Value < initiator.RaceProps.nameOnNuzzleChance) {
				string value = (initiator.Name == null) ? initiator.LabelIndefinite () : initiator.Name.ToStringFull;
				initiator.Name = PawnBioAndNameGenerator.GeneratePawnName (initiator, NameStyle.Full, null);
				// The message appears only when the recipient is in the player's faction. The
				// rename happens either way.
				if (recipient.Faction == Faction.OfPlayer) {
					Messages.Message ("MessageBeInsultedPawnGaveNameTo".Translate (recipient, value, initiator.Name.ToStringFull), initiator, MessageSound.Standard);
				}
			}
		}
	}
}
