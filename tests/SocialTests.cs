/*
 * Exercises the social job givers and their interactions. Each giver picks a nearby humanlike of
 * its own faction that can be interacted with, and the job ends by giving only the recipient a
 * memory. Jobs fail when the target despawns or enters a mental state, and an interaction can name
 * an unnamed initiator, messaging only for a player recipient. The last test checks that the
 * chance node rolls at most once per 100 ticks and respects extreme mtbHours values.
 */
using System;
using System.Reflection;
using RimWorld;
using Verse;
using Verse.AI;
using Xunit;

public class SocialTests : World
{
    [Theory]
    [InlineData(typeof(JobGiver_Pleasure), "Pleasured")]
    [InlineData(typeof(JobGiver_Salute), "Saluted")]
    [InlineData(typeof(JobGiver_Massage), "Massaged")]
    [InlineData(typeof(JobGiver_BeInsulted), "BeInsulted")]
    public void JobGivesTheRecipientItsMemory(Type giverType, string thought)
    {
        // The pawns start several cells apart, so the 400 ticks must cover walking to the
        // recipient as well as the interaction itself.
        Pawn initiator = AddPawn("Colonist", 5, 5), recipient = AddPawn("Colonist", 12, 9);
        var giver = (ThinkNode)Activator.CreateInstance(giverType);
        Job job = giver.TryIssueJobPackage(initiator, default).Job;

        initiator.jobs.StartJob(initiator, job);
        Tick(400);

        Assert.Null(initiator.CurJob);
        Assert.Contains(recipient.needs.mood.thoughts.memories.Memories, m => m.def.defName == thought);
        // Only the recipient gains a memory; the initiator's memory list stays empty.
        Assert.Empty(initiator.needs.mood.thoughts.memories.Memories);
    }

    [Theory]
    [InlineData(typeof(JobGiver_Pleasure))]
    [InlineData(typeof(JobGiver_Salute))]
    [InlineData(typeof(JobGiver_Massage))]
    [InlineData(typeof(JobGiver_BeInsulted))]
    public void GiverTakesOnlyNearbyHumanlikesOfTheFactionInTheRoomAbleToInteract(Type giverType)
    {
        var giver = (ThinkNode)Activator.CreateInstance(giverType);
        Pawn pawn = AddPawn("Unsullied", 5, 5), near = AddPawn("Colonist", 5, 7);

        Job job = giver.TryIssueJobPackage(pawn, default).Job;
        Assert.Same(near, job.targetA.Thing);
        Assert.Equal(LocomotionUrgency.Walk, job.locomotionUrgency);
        Assert.Equal(3000, job.expiryInterval);

        // Forbids the first target's cell, then adds one candidate per excluded case: a colonist
        // 16 cells away, one of another faction, an animal, one in a mental state, and one beyond
        // a rock wall along x = 8; the giver must pick none of them.
        map.forbiddenCells.Add(near.Position);
        AddPawn("Colonist", 5, 21);
        AddPawn("Colonist", 6, 6, Outlanders);
        AddPawn("Dothraki1_Horse", 4, 4);
        AddPawn("Colonist", 6, 4).mindState.mentalStateHandler.TryStartMentalState(MentalStateDefOf.Manhunter);
        for (int z = 0; z < 30; z++)
            Add("Rock", 8, z);
        AddPawn("Colonist", 10, 5);
        Assert.False(giver.TryIssueJobPackage(pawn, default).IsValid);
    }

    [Fact]
    public void JobFailsWhenTheTargetDespawnsOrCannotBeInterrupted()
    {
        Pawn initiator = AddPawn("Colonist", 5, 5), recipient = AddPawn("Colonist", 15, 5);
        Pawn other = AddPawn("Colonist", 5, 8), angry = AddPawn("Colonist", 15, 8);
        initiator.jobs.StartJob(initiator, new Job(SlaveJobDefOf.Salute, recipient));
        other.jobs.StartJob(other, new Job(SlaveJobDefOf.Massage, angry));
        // Three ticks let both jobs start; one further tick after destroying one target and making
        // the other manhunter is enough to end both jobs.
        Tick(3);

        recipient.Destroy();
        angry.mindState.mentalStateHandler.TryStartMentalState(MentalStateDefOf.Manhunter);
        Tick(1);

        Assert.Null(initiator.CurJob);
        Assert.Null(other.CurJob);
    }

    [Theory]
    [InlineData("Pleasure", "pleasured")]
    [InlineData("Salute", "saluted")]
    [InlineData("Massage", "massaged")]
    [InlineData("BeInsulted", "insulted")]
    public void UnnamedInitiatorIsNamedWithAMessageToAPlayerRecipient(string interaction, string verb)
    {
        InteractionDef def = DefDatabase<InteractionDef>.GetNamed(interaction);
        Pawn initiator = AddPawn("Unsullied", 5, 5), recipient = AddPawn("Colonist", 6, 5), stranger = AddPawn("Colonist", 4, 5, Outlanders);
        Name realName = initiator.Name;
        float chance = initiator.RaceProps.nameOnNuzzleChance;
        // Forces the naming roll to succeed; the old chance is restored in finally because the
        // race properties outlive this test.
        initiator.RaceProps.nameOnNuzzleChance = 1f;
        try
        {
            // An initiator that already has a name keeps it.
            initiator.interactions.TryInteractWith(recipient, def);
            Assert.Same(realName, initiator.Name);

            initiator.Name = null;
            initiator.interactions.TryInteractWith(recipient, def);
            // With a null name the initiator is named and exactly one message is posted, giving
            // the recipient, the verb and the new full name.
            Assert.Equal($"{recipient} was {verb} and named an Unsullied: {initiator.Name.ToStringFull}.", Assert.Single(game.messages));

            // A numerical name is replaced as well, but a recipient outside the player's faction
            // adds no second message.
            initiator.Name = new Name("7", numerical: true);
            initiator.interactions.TryInteractWith(stranger, def);
            Assert.False(initiator.Name.Numerical);
            Assert.Single(game.messages);
        }
        finally
        {
            initiator.RaceProps.nameOnNuzzleChance = chance;
        }
    }

    [Fact]
    public void ChanceNodeRunsItsChildrenWhenTheRollFiresAtMostOncePer100Ticks()
    {
        Pawn pawn = AddPawn("Colonist", 5, 5);
        AddPawn("Colonist", 5, 6);
        var node = new ThinkNode_SlaveChancePerHour_Constant { subNodes = { new JobGiver_Salute() } };
        // mtbHours is a private field, so it is set through reflection; 0.0001 hours makes the
        // roll all but certain.
        FieldInfo mtbHours = node.GetType().GetField("mtbHours", BindingFlags.NonPublic | BindingFlags.Instance);
        mtbHours.SetValue(node, 0.0001f);

        Assert.True(node.TryIssueJobPackage(pawn, default).IsValid);
        // After a success the node refuses for 99 ticks and fires again on the 100th.
        Tick(99);
        Assert.False(node.TryIssueJobPackage(pawn, default).IsValid);
        Tick(1);
        Assert.True(node.TryIssueJobPackage(pawn, default).IsValid);
        // DeepCopy carries mtbHours over to the copy.
        Assert.Equal(0.0001f, mtbHours.GetValue(node.DeepCopy()));

        // A very large mean time makes the roll fail, and a value of zero does not fire either.
        mtbHours.SetValue(node, 1e9f);
        Tick(100);
        Assert.False(node.TryIssueJobPackage(pawn, default).IsValid);
        mtbHours.SetValue(node, 0f);
        Tick(100);
        Assert.False(node.TryIssueJobPackage(pawn, default).IsValid);
    }
}
