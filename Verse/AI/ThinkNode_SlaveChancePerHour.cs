/*
 * Runs the child nodes only when a per-pawn random roll succeeds, with a mean time between
 * successes that subclasses supply through MtbHours; the constant subclass returns a fixed value
 * and copies it in DeepCopy. A tick stored in the pawn's thinkData under UniqueSaveKey limits
 * rolls to one every 100 ticks.
 */
using Verse.AI;

namespace Verse.AI
{
    public abstract class ThinkNode_SlaveChancePerHour : ThinkNode_Priority
    {
        protected abstract float MtbHours(Pawn pawn);

        public override ThinkResult TryIssueJobPackage(Pawn pawn, JobIssueParams jobParams)
        {
            // Returns no job until 100 ticks have passed since the last roll; a pawn with no
            // stored tick reads -99999, so its first call always gets past this check.
            if (Find.TickManager.TicksGame < GetLastTryTick(pawn) + 100)
                return ThinkResult.NoJob;

            SetLastTryTick(pawn, Find.TickManager.TicksGame);
            var mtbHours = MtbHours(pawn);
            if (mtbHours <= 0.0)
                return ThinkResult.NoJob;

            // Seeding from the pawn and the current hour gives the same outcome for every roll in
            // that hour, and pushing and popping the state leaves the shared generator's sequence
            // as it was for other callers.
            Rand.PushState();
            var salt = Gen.HashCombineInt(UniqueSaveKey, 26504059);
            Rand.Seed = Rand.RandSeedForHour(pawn, salt);
            var eventOccurs = Rand.MTBEventOccurs(mtbHours, 250f, 250f);
            Rand.PopState();
            if (!eventOccurs) return ThinkResult.NoJob;

            return base.TryIssueJobPackage(pawn, jobParams);
        }

        private int GetLastTryTick(Pawn pawn)
        {
            if (pawn.mindState.thinkData.TryGetValue(UniqueSaveKey, out var lastTryTick))
                return lastTryTick;
            return -99999;
        }

        private void SetLastTryTick(Pawn pawn, int val)
        {
            pawn.mindState.thinkData[UniqueSaveKey] = val;
        }
    }

    public class ThinkNode_SlaveChancePerHour_Constant : ThinkNode_SlaveChancePerHour
    {
        private float mtbHours = 1f;

        public override ThinkNode DeepCopy(bool resolve = true)
        {
            ThinkNode_SlaveChancePerHour_Constant node =
                (ThinkNode_SlaveChancePerHour_Constant) base.DeepCopy(resolve);
            node.mtbHours = mtbHours;
            return node;
        }

        protected override float MtbHours(Pawn pawn)
        {
            return mtbHours;
        }
    }
}
