/*
 * Binds the Unsullied pawn kind def by its field name through DefOf.
 */
using Verse;
using RimWorld;

namespace RimWorld
{
    [DefOf]
    public static class UnsulliedPawnKindDefOf
    {
        public static PawnKindDef Unsullied;
    }
}
