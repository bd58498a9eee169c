/*
 * Replaces a mounted Dothraki pawn with an unmounted rider of the matching tier plus a separate
 * horse, both spawned on the original's cell. The original pawn's name and several trackers move
 * onto the new pawn, and the original is then destroyed. Rather than returning a job, the method
 * does all of its work as side effects.
 */
using RimWorld;
using Verse;
using Verse.AI;




namespace RimWorld
{
    public class JobGiver_DisgracingDothraki : ThinkNode_JobGiver
    {
        protected override Job TryGiveJob(Pawn pawn)
        {
            // These values are read before anything is generated or destroyed, because the
            // original pawn is gone by the end of the method.
            float pAgeBiologicalYears = pawn.ageTracker.AgeBiologicalYears;
            float pAgeChronologicalYears = pawn.ageTracker.AgeChronologicalYears;
            Name pName = pawn.Name;
            Pawn_PlayerSettings pPlayerSettings = pawn.playerSettings;
            Pawn_TrainingTracker pTraining = pawn.training;
            Pawn_HealthTracker pHealth = pawn.health;
            Pawn_RecordsTracker pRecords = pawn.records;
            Pawn_RelationsTracker pRelations = pawn.relations;
            Pawn_SkillTracker pSkills = pawn.skills;
            Pawn_JobTracker pJobs= pawn.jobs;



            // These defaults apply when the kind matches none of the checks below, giving a tier-1
            // rider and horse. For example, Dothraki5_Mounted yields Dothraki5_Unmounted with
            // Dothraki2_Horse.
            PawnKindDef newPawnPawnKindDef = DothrakiPawnKindDefOf.Dothraki1_Unmounted;
            PawnKindDef horsePawnKindDef = DothrakiPawnKindDefOf.Dothraki1_Horse;
            if (pawn.kindDef == DothrakiPawnKindDefOf.Dothraki1_Mounted)
            {
                newPawnPawnKindDef = DothrakiPawnKindDefOf.Dothraki1_Unmounted;
                horsePawnKindDef = DothrakiPawnKindDefOf.Dothraki1_Horse;
            }
            if (pawn.kindDef == DothrakiPawnKindDefOf.Dothraki2_Mounted)
            {
                newPawnPawnKindDef = DothrakiPawnKindDefOf.Dothraki2_Unmounted;
                horsePawnKindDef = DothrakiPawnKindDefOf.Dothraki2_Horse;
            }
            if (pawn.kindDef == DothrakiPawnKindDefOf.Dothraki3_Mounted)
            {
                newPawnPawnKindDef = DothrakiPawnKindDefOf.Dothraki3_Unmounted;
                horsePawnKindDef = DothrakiPawnKindDefOf.Dothraki3_Horse;
            }
            if (pawn.kindDef == DothrakiPawnKindDefOf.Dothraki4_Mounted)
            {
                newPawnPawnKindDef = DothrakiPawnKindDefOf.Dothraki4_Unmounted;
                horsePawnKindDef = DothrakiPawnKindDefOf.Dothraki2_Horse;
            }
            if (pawn.kindDef == DothrakiPawnKindDefOf.Dothraki5_Mounted)
            {
                newPawnPawnKindDef = DothrakiPawnKindDefOf.Dothraki5_Unmounted;
                horsePawnKindDef = DothrakiPawnKindDefOf.Dothraki2_Horse;
            }
            if (pawn.kindDef == DothrakiPawnKindDefOf.Dothraki6_Mounted)
            {
                newPawnPawnKindDef = DothrakiPawnKindDefOf.Dothraki6_Unmounted;
                horsePawnKindDef = DothrakiPawnKindDefOf.Dothraki3_Horse;
            }


            Faction pFaction = pawn.Faction;

            // The request uses the original pawn's faction and passes its biological and
            // chronological ages, so the rider is generated at the same age.
            PawnGenerationRequest pawnGenerationRequest = new PawnGenerationRequest(newPawnPawnKindDef, pFaction, PawnGenerationContext.NonPlayer, -1, false, false, false, false, true, false, 0f, false, false, false, false, false, false, false, null, null, 0f, pAgeBiologicalYears, pAgeChronologicalYears);
            Pawn newPawn = PawnGenerator.GeneratePawn(pawnGenerationRequest);

            // The faction argument is null here, so the horse is generated without a faction.
            PawnGenerationRequest animalRequest = new PawnGenerationRequest(horsePawnKindDef, null, PawnGenerationContext.NonPlayer, -1, false, false, true, false, true, false, 0f, false, false, false, false, false, false, false, null, null);
            Pawn animalNew = PawnGenerator.GeneratePawn(animalRequest);

            // Both pawns are spawned while the original still exists, since pawn.Position and
            // pawn.Map are read from it.
            GenSpawn.Spawn(newPawn, pawn.Position, pawn.Map, Rot4.Random);
            GenSpawn.Spawn(animalNew, pawn.Position, pawn.Map, Rot4.Random);

            // The trackers are assigned by reference and replace the ones the generator created,
            // so the new pawn continues the original's state.
            newPawn.Name = pName;
            newPawn.relations = pRelations;
            newPawn.training = pTraining;
            newPawn.records = pRecords;
            newPawn.skills = pSkills;
            newPawn.playerSettings = pPlayerSettings;
            newPawn.jobs = pJobs;
            animalNew.health = pHealth;


            // A rider outside the player colony starts the Manhunter mental state.
            if (pFaction.def != FactionDefOf.PlayerColony)
            {
                newPawn.mindState.mentalStateHandler.TryStartMentalState(MentalStateDefOf.Manhunter);
            }

            pawn.Destroy();

            // Returning null means no job is issued to the destroyed pawn.
            return null;
        }
    }
}
