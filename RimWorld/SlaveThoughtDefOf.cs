/*
 * Thought defs that the DefOf attribute binds by matching each field name.
 */
using Verse;
using RimWorld;

namespace RimWorld
{
    [DefOf]
    public static class SlaveThoughtDefOf
    {
        public static ThoughtDef Pleasured;
        public static ThoughtDef Saluted;
        public static ThoughtDef Massaged;
        public static ThoughtDef BeInsulted;
    }
}
