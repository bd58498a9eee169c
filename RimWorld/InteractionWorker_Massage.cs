/*
 * Applies the result of a massage interaction. The recipient always gains a massaged memory. An
 * unnamed or numerically named initiator may also be given a full generated name by chance.
 */
using RimWorld;
using System.Collections.Generic;
using Verse;
using Verse.AI;
using Verse.Sound;

namespace RimWorld
{
	public class InteractionWorker_Massage : InteractionWorker
	{
		public override void Interacted (Pawn initiator, Pawn recipient, List<RulePackDef> extraSentencePacks)
		{
			this.AddMassagedThought (initiator, recipient);
			this.TryGiveName (initiator, recipient);
		}

		private void AddMassagedThought (Pawn initiator, Pawn recipient)
		{
			Thought_Memory thought_Memory = (Thought_Memory)ThoughtMaker.MakeThought (SlaveThoughtDefOf.Massaged);
			recipient.needs.mood.thoughts.memories.TryGainMemory (thought_Memory, null);
		}

		/// <summary>
		/// Eligibility needs both a missing or numerical name and a roll below nameOnNuzzleChance.
		/// A chance of 0 means no pawn is ever renamed here. The previous label is stored first
		/// because the assignment replaces it.
		/// </summary>
		private void TryGiveName (Pawn initiator, Pawn recipient)
		{
			if ((initiator.Name == null || initiator.Name.Numerical) && Rand.Value < initiator.RaceProps.nameOnNuzzleChance) {
				string value = (initiator.Name == null) ? initiator.LabelIndefinite () : initiator.Name.ToStringFull;
				initiator.Name = PawnBioAndNameGenerator.GeneratePawnName (initiator, NameStyle.Full, null);
				// The rename applies regardless of faction; only the notification is limited to
				// player-owned recipients.
				if (recipient.Faction == Faction.OfPlayer) {
					Messages.Message ("MessageMassagedPawnGaveNameTo".Translate (recipient, value, initiator.Name.ToStringFull), initiator, MessageSound.Standard);
				}
			}
		}
	}
}
