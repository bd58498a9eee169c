/*
 * Gives code direct static references to fifteen pawn kind defs instead of looking them up by
 * string. The game fills these fields after def loading, so they are null before then and must not
 * be read in static initializers.
 */
using Verse;
using RimWorld;

namespace RimWorld
{
    /// <summary>
    /// Fields are bound by name to loaded defs; a missing def fails at startup.
    /// </summary>
    [DefOf]
    public static class DothrakiPawnKindDefOf
    {
        /// <summary>
        /// Renaming any field also requires renaming the matching defName.
        /// </summary>
        public static PawnKindDef Dothraki1_Mounted;
        public static PawnKindDef Dothraki2_Mounted;
        public static PawnKindDef Dothraki3_Mounted;
        public static PawnKindDef Dothraki4_Mounted;
        public static PawnKindDef Dothraki5_Mounted;
        public static PawnKindDef Dothraki6_Mounted;
        public static PawnKindDef Dothraki1_Unmounted;
        public static PawnKindDef Dothraki2_Unmounted;
        public static PawnKindDef Dothraki3_Unmounted;
        public static PawnKindDef Dothraki4_Unmounted;
        public static PawnKindDef Dothraki5_Unmounted;
        public static PawnKindDef Dothraki6_Unmounted;
        /// <summary>
        /// Only three numbered horse kinds exist, against six of each rider kind.
        /// </summary>
        public static PawnKindDef Dothraki1_Horse;
        public static PawnKindDef Dothraki2_Horse;
        public static PawnKindDef Dothraki3_Horse;
    }
}
