/*
 * Job defs bound by field name through DefOf; JobGiver_Salute uses Salute to build its job.
 */
using Verse;
using RimWorld;

namespace RimWorld
{
    [DefOf]
    public static class SlaveJobDefOf
    {
        public static JobDef Pleasure;
        public static JobDef Salute;
        public static JobDef Massage;
        public static JobDef BeInsulted;
    }
}
