/*
 * Holds interaction defs that the DefOf attribute fills by matching each field name to a loaded
 * def.
 */
using Verse;
using RimWorld;

namespace RimWorld
{
    [DefOf]
    public static class SlaveInteractionDefOf
    {
        public static InteractionDef Pleasure;
        public static InteractionDef Salute;
        public static InteractionDef Massage;
        public static InteractionDef BeInsulted;
    }
}
