/*
 * Job givers that each pick one nearby task for a pawn, or return null when none is found.
 * Cleaning searches for the closest reachable filth within 10 cells. The other givers sample
 * random cells of the pawn's current region and test the four cardinal neighbours of each. They
 * return the first reservable target that matches, so they find work only around that region and
 * can miss existing targets by chance.
 */
using System;
using RimWorld;
using Verse;
using Verse.AI;

namespace Verse
{
    public class JobGiver_SlaveCleanFilth : ThinkNode_JobGiver
    {
        protected override Job TryGiveJob(Pawn pawn)
        {
            Predicate<Thing> validator = (Thing t) => t.def.category == ThingCategory.Filth;
            // Searches from the pawn's position, needs a path that ends on the filth's own cell
            // and a distance of at most 10, and the validator keeps only things whose category is
            // Filth.
            var filth = GenClosest.ClosestThingReachable(pawn.Position, pawn.Map, ThingRequest.ForGroup(ThingRequestGroup.Filth), PathEndMode.OnCell, TraverseParms.For(pawn), 10f, validator);
            if (filth == null)
                return null;
            return new Job(JobDefOf.Clean, filth);
        }
    }

    public class JobGiver_SlaveFlick : ThinkNode_JobGiver
    {
        protected override Job TryGiveJob(Pawn pawn)
        {

            // Only passable region types are considered here; a pawn that is in no such region
            // gets no job.
            Region region = pawn.GetRegion(RegionType.Set_Passable);
            if (region == null)
                return null;

            // Forty samples with four neighbours each make at most 160 cell checks; the sampled
            // cell itself is never tested, and the same cell can be drawn more than once.
            for (int i = 0; i < 40; i++)
            {
                var randomCell = region.RandomCell;
                for (int j = 0; j < 4; j++)
                {
                    // A neighbour of a region cell can lie outside that region, so targets just
                    // past its edge can still be found.
                    var cell = randomCell + GenAdj.CardinalDirections[j];
                    var firstBuilding = cell.GetFirstBuilding(pawn.Map);
                    // A building that carries no flick designation or cannot be reserved is skipped.
                    foreach (var designation in pawn.Map.designationManager.AllDesignationsOn(firstBuilding))
                    {
                        if (designation.def != DesignationDefOf.Flick || !pawn.CanReserve(firstBuilding))
                            continue;

                        // The first matching designation ends the whole search, not only the inner
                        // loop.
                        return new Job(JobDefOf.Flick, firstBuilding);
                    }
                }
            }

            return null;
        }
    }

    public class JobGiver_SlaveCutPlant : ThinkNode_JobGiver
    {
        protected override Job TryGiveJob(Pawn pawn)
        {
            Region region = pawn.GetRegion();
            if (region == null)
                return null;
            // Five hundred samples allow up to 2000 neighbour checks before null is returned.
            for (int i = 0; i < 500; i++)
            {
                IntVec3 randomCell = region.RandomCell;
                for (int j = 0; j < 4; j++)
                {
                    var cell = randomCell + GenAdj.CardinalDirections[j];
                    Plant plant = cell.GetPlant(pawn.Map);
                    // As with flicking, a plant without a cut designation or that cannot be reserved
                    // is skipped.
                    foreach (var designation in pawn.Map.designationManager.AllDesignationsOn(plant))
                    {
                        if (designation.def != DesignationDefOf.CutPlant || !pawn.CanReserve(plant))
                            continue;

                        return new Job(JobDefOf.CutPlant, plant);
                    }
                }
            }

            return null;
        }
    }

    public class JobGiver_SlaveMine : ThinkNode_JobGiver
    {
        protected override Job TryGiveJob(Pawn pawn)
        {

            Region region = pawn.GetRegion();
            if (region == null)
                return null;

            // An edifice next to a sampled cell counts when its cell is designated for mining;
            // collapsed rocks are skipped.
            for (int i = 0; i < 40; i++)
            {
                IntVec3 randomCell = region.RandomCell;
                for (int j = 0; j < 4; j++)
                {
                    var cell = randomCell + GenAdj.CardinalDirections[j];
                    var edif = cell.GetEdifice(pawn.Map);
                    // The mine designation is looked up by cell rather than by thing, so any
                    // edifice standing on a designated cell qualifies.
                    if (edif == null || edif.def == ThingDefOf.CollapsedRocks ||
                        pawn.Map.designationManager.DesignationAt(cell, DesignationDefOf.Mine) == null || !pawn.CanReserve(edif))
                        continue;

                    // Returns as soon as one neighbour passes, without looking at the remaining
                    // directions.
                    return new Job(JobDefOf.Mine, edif);
                }
            }

            return null;
        }
    }

    public class JobGiver_SlavePlantHarvest : ThinkNode_JobGiver
    {
        protected override Job TryGiveJob(Pawn pawn)
        {
            Region region = pawn.GetRegion();
            if (region == null)
                return null;

            for (int i = 0; i < 500; i++)
            {
                var randomCell = region.RandomCell;
                for (int j = 0; j < 4; j++)
                {
                    var cell = randomCell + GenAdj.CardinalDirections[j];
                    var plant = cell.GetPlant(pawn.Map);
                    // A mature, harvestable crop is taken even without a harvest designation; the
                    // plant's designations are checked only when this test fails.
                    if (plant != null && plant.def.plant.Harvestable && plant.LifeStage == PlantLifeStage.Mature &&
                        pawn.CanReserve(plant) && plant.IsCrop)
                        return new Job(JobDefOf.Harvest, plant);
                    foreach (var designation in pawn.Map.designationManager.AllDesignationsOn(plant))
                    {
                        // A non-matching designation moves on to the next one.
                        if (designation.def != DesignationDefOf.HarvestPlant || !pawn.CanReserve(plant))
                            continue;

                        return new Job(JobDefOf.Harvest, plant);
                    }
                }
            }

            return null;
        }
    }

    public class JobGiver_SlaveRearmTrap : ThinkNode_JobGiver
    {
        protected override Job TryGiveJob(Pawn pawn)
        {
            Region region = pawn.GetRegion();
            if (region == null)
                return null;

            for (int i = 0; i < 500; i++)
            {
                var randomCell = region.RandomCell;
                for (int j = 0; j < 4; j++)
                {
                    var cell = randomCell + GenAdj.CardinalDirections[j];
                    var firstBuilding = cell.GetFirstBuilding(pawn.Map);
                    foreach (var designation in pawn.Map.designationManager.AllDesignationsOn(firstBuilding))
                    {
                        // Besides the rearm designation, the building's def must also mark it as a
                        // trap.
                        if (designation.def != DesignationDefOf.RearmTrap || !firstBuilding.def.building.isTrap ||
                            !pawn.CanReserve(firstBuilding))
                            continue;

                        return new Job(JobDefOf.RearmTrap, firstBuilding);
                    }
                }
            }

            return null;
        }
    }
}
