// Stand-in for the host game's Verse.AI API: think trees, jobs, drivers and toils.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;

namespace Verse.AI;

public enum PathEndMode { OnCell, Touch }

public enum LocomotionUrgency { Walk }

public enum TargetIndex { A }

public enum ToilCompleteMode { Instant, Delay, Never }

public struct JobIssueParams { }

public readonly record struct ThinkResult(Job Job)
{
    public static ThinkResult NoJob => default;

    public bool IsValid => Job != null;
}

public abstract class ThinkNode
{
    public List<ThinkNode> subNodes = new List<ThinkNode>();

    public int UniqueSaveKey { get; internal set; }

    public abstract ThinkResult TryIssueJobPackage(Pawn pawn, JobIssueParams jobParams);

    public virtual ThinkNode DeepCopy(bool resolve = true)
    {
        var copy = (ThinkNode)Activator.CreateInstance(GetType());
        copy.subNodes = subNodes.Select(n => n.DeepCopy(resolve)).ToList();
        copy.UniqueSaveKey = UniqueSaveKey;
        return copy;
    }
}

public class ThinkNode_Priority : ThinkNode
{
    public override ThinkResult TryIssueJobPackage(Pawn pawn, JobIssueParams jobParams)
    {
        foreach (ThinkNode node in subNodes)
        {
            ThinkResult result = node.TryIssueJobPackage(pawn, jobParams);
            if (result.IsValid)
                return result;
        }
        return ThinkResult.NoJob;
    }
}

public abstract class ThinkNode_JobGiver : ThinkNode
{
    protected abstract Job TryGiveJob(Pawn pawn);

    public override ThinkResult TryIssueJobPackage(Pawn pawn, JobIssueParams jobParams) =>
        TryGiveJob(pawn) is Job job ? new ThinkResult(job) : ThinkResult.NoJob;
}

public readonly record struct LocalTargetInfo(Thing Thing)
{
    public static implicit operator LocalTargetInfo(Thing thing) => new LocalTargetInfo(thing);
}

public class Job
{
    public JobDef def;
    public LocalTargetInfo targetA;
    public LocomotionUrgency locomotionUrgency;
    public int expiryInterval = -1;
    public int startTick;

    public Job(JobDef def, LocalTargetInfo targetA = default)
    {
        this.def = def;
        this.targetA = targetA;
    }

    public LocalTargetInfo GetTarget(TargetIndex ind) => targetA;

    public override string ToString() => targetA.Thing == null ? def.defName : $"{def.defName} on {targetA.Thing}";
}

public class Pawn_JobTracker
{
    public Job curJob;
    public JobDriver curDriver;

    /// <summary>
    /// This stub replaces curJob and curDriver without ending the old job; the host game's StartJob
    /// first ends or interrupts the current one.
    /// </summary>
    public void StartJob(Pawn pawn, Job job)
    {
        curJob = job;
        job.startTick = Find.TickManager.TicksGame;
        curDriver = (JobDriver)Activator.CreateInstance(job.def.driverClass);
        curDriver.Setup(pawn, job);
        curDriver.ReadyForNextToil();
    }

    /// <summary>
    /// This stub only clears the job, so the pawn looks for a new one on its next Tick; the host
    /// game's EndCurrentJob takes an end condition and by default starts the next job at once.
    /// </summary>
    public void EndCurrentJob()
    {
        curJob = null;
        curDriver = null;
    }

    public void TryFindAndStartJob(Pawn pawn)
    {
        ThinkResult result = pawn.RaceProps.thinkTreeMain?.thinkRoot.TryIssueJobPackage(pawn, default) ?? ThinkResult.NoJob;
        if (result.IsValid && pawn.Spawned)
            StartJob(pawn, result.Job);
    }
}

public class Toil
{
    public Pawn actor;
    public Action initAction;
    public Action tickAction;
    public ToilCompleteMode defaultCompleteMode = ToilCompleteMode.Instant;
    public int defaultDuration;
}

/// <summary>
/// Runs a job's toils in order: each starts with its initAction; an Instant toil ends at once, a
/// Delay toil after defaultDuration ticks, a Never toil when its tickAction moves on. The job
/// ends when a fail condition holds, when it expires, or after its last toil.
/// </summary>
public abstract class JobDriver
{
    public Pawn pawn;
    public Job job;
    private readonly List<Func<bool>> failConditions = new List<Func<bool>>();
    private List<Toil> toils;
    private int curToilIndex = -1;
    private int toilStartTick;

    public Job CurJob => job;

    private bool Ended => pawn.jobs.curDriver != this;

    protected abstract IEnumerable<Toil> MakeNewToils();

    public void AddFailCondition(Func<bool> condition) => failConditions.Add(condition);

    public void Setup(Pawn pawn, Job job)
    {
        this.pawn = pawn;
        this.job = job;
        toils = MakeNewToils().ToList();
    }

    public void ReadyForNextToil()
    {
        while (!Ended)
        {
            if (++curToilIndex >= toils.Count)
            {
                pawn.jobs.EndCurrentJob();
                return;
            }
            Toil toil = toils[curToilIndex];
            toil.actor = pawn;
            toilStartTick = Find.TickManager.TicksGame;
            toil.initAction?.Invoke();
            if (toil.defaultCompleteMode != ToilCompleteMode.Instant)
                return;
        }
    }

    public void DriverTick()
    {
        int ticks = Find.TickManager.TicksGame;
        if (failConditions.Any(f => f()) || job.expiryInterval > 0 && ticks - job.startTick >= job.expiryInterval)
        {
            pawn.jobs.EndCurrentJob();
            return;
        }
        Toil toil = toils[curToilIndex];
        toil.tickAction?.Invoke();
        if (!Ended && toil == toils[curToilIndex] && toil.defaultCompleteMode == ToilCompleteMode.Delay && ticks - toilStartTick >= toil.defaultDuration)
            ReadyForNextToil();
    }
}

public static class ToilFailConditions
{
    public static void FailOnDespawnedNullOrForbidden(this JobDriver driver, TargetIndex ind) =>
        driver.AddFailCondition(() => driver.CurJob.GetTarget(ind).Thing is not Thing t || !t.Spawned || t.Position.IsForbidden(driver.pawn));

    public static void FailOnNotCasualInterruptible(this JobDriver driver, TargetIndex ind) =>
        driver.AddFailCondition(() => driver.CurJob.GetTarget(ind).Thing is Pawn p && !p.CanCasuallyInteractNow());
}

public static class Toils_Goto
{
    /// <summary>Walks a cell a tick to the target; the job ends when there is no way.</summary>
    public static Toil GotoThing(TargetIndex ind, PathEndMode peMode)
    {
        var toil = new Toil { defaultCompleteMode = ToilCompleteMode.Never };
        toil.tickAction = () =>
        {
            Pawn actor = toil.actor;
            Thing dest = actor.CurJob.GetTarget(ind).Thing;
            IntVec3? step = actor.Map.NextStepTowards(actor.Position, c => Reached(c, dest, peMode));
            if (step == null)
                actor.jobs.EndCurrentJob();
            else if (step == actor.Position)
                actor.jobs.curDriver.ReadyForNextToil();
            else
                actor.Position = step.Value;
        };
        return toil;
    }

    public static bool Reached(IntVec3 c, Thing dest, PathEndMode peMode) =>
        peMode == PathEndMode.OnCell ? c == dest.Position : Math.Abs(c.x - dest.Position.x) <= 1 && Math.Abs(c.z - dest.Position.z) <= 1;
}

public class JobDriver_Wait : JobDriver
{
    protected override IEnumerable<Toil> MakeNewToils()
    {
        yield return new Toil { defaultCompleteMode = ToilCompleteMode.Never };
    }
}

/// <summary>
/// The host's own work jobs (clean, flick, cut, mine, harvest, rearm): go to the target, work on
/// it for the def's workTicks, then clear its designations and remove it where the def says so.
/// </summary>
public class JobDriver_HostWork : JobDriver
{
    protected override IEnumerable<Toil> MakeNewToils()
    {
        this.FailOnDespawnedNullOrForbidden(TargetIndex.A);
        yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch);
        yield return new Toil { defaultCompleteMode = ToilCompleteMode.Delay, defaultDuration = job.def.workTicks };
        yield return new Toil
        {
            initAction = () =>
            {
                Thing target = job.targetA.Thing;
                pawn.Map.designationManager.RemoveAllDesignationsOn(target);
                if (job.def.destroysTarget)
                    target.Destroy();
            }
        };
    }
}

public static class ReservationUtility
{
    /// <summary>
    /// This stub counts a target as taken only while another pawn's current job has it as target A;
    /// the host game keeps separate reservations in a reservation manager, which pawns claim
    /// explicitly.
    /// </summary>
    public static bool CanReserve(this Pawn pawn, Thing target) =>
        pawn.Map.things.OfType<Pawn>().All(p => p == pawn || p.CurJob?.targetA.Thing != target);
}
