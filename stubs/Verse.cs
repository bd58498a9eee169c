// Stand-in for the host game's Verse API: what the mod's files use, plus the loading, map and tick
// that the host does around them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using RimWorld;
using UnityEngine;
using Verse.AI;
using Verse.Sound;

namespace Verse;

public class Def
{
    public string defName;
    public string label;

    public override string ToString() => defName;
}

public class ThingDef : Def
{
    public ThingCategory category;
    public bool passable = true;
    public RaceProperties race;
    public PlantProperties plant;
    public BuildingProperties building;
}

public class RaceProperties
{
    public bool humanlike;
    public float nameOnNuzzleChance;
    public ThinkTreeDef thinkTreeMain;

    public bool Humanlike => humanlike;
}

public class BuildingProperties
{
    public bool isTrap;
}

public class PawnKindDef : Def
{
    public ThingDef race;
}

public class JobDef : Def
{
    public Type driverClass;
    public int workTicks;
    public bool destroysTarget;
}

public class ThinkTreeDef : Def
{
    public ThinkNode thinkRoot;
}

public class LetterDef : Def { }

public class MentalStateDef : Def { }

public class DesignationDef : Def { }

public class TrainableDef : Def { }

public class RulePackDef : Def { }

[AttributeUsage(AttributeTargets.Class)]
public class DefOfAttribute : Attribute { }

public class DefMap<D, V> : Dictionary<D, V> where D : Def { }

public static class DefDatabase<T> where T : Def
{
    public static IEnumerable<T> AllDefs => DefLoader.defs.OfType<T>();

    /// <summary>
    /// This stub throws when no def of that type and name was loaded; the host game's GetNamed logs
    /// an error and returns null instead.
    /// </summary>
    public static T GetNamed(string defName) => (T)DefLoader.Named(typeof(T), defName);
}

/// <summary>
/// Loads what a folder holds as the host loads mods: its assemblies, Defs/**/*.xml (fields by
/// name, a Class attribute for the concrete type, li items for lists, defs by defName) and
/// Languages/English/Keyed/*.xml; then binds every [DefOf] class.
/// </summary>
public static class DefLoader
{
    internal static readonly List<Def> defs = new List<Def>();
    internal static readonly Dictionary<string, string> keyed = new Dictionary<string, string>();
    private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
    private static int nextSaveKey;

    public static void Load(string folder)
    {
        defs.Clear();
        keyed.Clear();
        foreach (string dll in Directory.GetFiles(folder, "*.dll"))
            Assembly.Load(AssemblyName.GetAssemblyName(dll));
        string host = typeof(Def).Assembly.GetName().Name;
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            if (assembly.GetName().Name == host || assembly.GetReferencedAssemblies().Any(n => n.Name == host))
                foreach (Type type in assembly.GetTypes())
                    types[type.Name] = types[type.FullName] = type;

        var pending = new List<(Def, XElement)>();
        foreach (string file in Directory.GetFiles(Path.Combine(folder, "Defs"), "*.xml", SearchOption.AllDirectories))
            foreach (XElement xml in XDocument.Load(file).Root.Elements())
            {
                var def = (Def)Activator.CreateInstance(FindType(xml.Name.LocalName));
                def.defName = xml.Element("defName").Value;
                defs.Add(def);
                pending.Add((def, xml));
            }
        foreach (var (def, xml) in pending)
            Fill(def, xml);
        foreach (ThinkTreeDef tree in DefDatabase<ThinkTreeDef>.AllDefs)
            GiveSaveKeys(tree.thinkRoot);

        foreach (string file in Directory.GetFiles(Path.Combine(folder, "Languages", "English", "Keyed"), "*.xml"))
            foreach (XElement xml in XDocument.Load(file).Root.Elements())
                keyed[xml.Name.LocalName] = xml.Value;

        // Each public static field of a [DefOf] class gets the def of its field type whose defName
        // equals the field name, and a missing def throws through Named; the host game logs an
        // error for it instead.
        foreach (Type type in types.Values.Distinct().Where(t => t.IsDefined(typeof(DefOfAttribute))))
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                field.SetValue(null, Named(field.FieldType, field.Name));
    }

    internal static Def Named(Type type, string defName) =>
        defs.FirstOrDefault(d => type.IsInstanceOfType(d) && d.defName == defName)
        ?? throw new InvalidOperationException($"No {type.Name} named {defName} was loaded");

    private static Type FindType(string name) =>
        types.TryGetValue(name, out Type type) ? type : throw new InvalidOperationException($"No type named {name}");

    private static void GiveSaveKeys(ThinkNode node)
    {
        node.UniqueSaveKey = ++nextSaveKey;
        node.subNodes.ForEach(GiveSaveKeys);
    }

    private static void Fill(object target, XElement xml)
    {
        foreach (XElement element in xml.Elements().Where(e => e.Name != "defName"))
        {
            FieldInfo field = target.GetType().GetField(element.Name.LocalName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                ?? throw new InvalidOperationException($"{target.GetType().Name} has no field {element.Name}");
            field.SetValue(target, Read(field.FieldType, element));
        }
    }

    private static object Read(Type type, XElement xml)
    {
        if (type == typeof(string))
            return xml.Value;
        if (type == typeof(Type))
            return FindType(xml.Value);
        if (typeof(Def).IsAssignableFrom(type))
            return Named(type, xml.Value);
        if (type.IsEnum)
            return Enum.Parse(type, xml.Value);
        if (type.IsPrimitive)
            return Convert.ChangeType(xml.Value, type, CultureInfo.InvariantCulture);
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            var list = (IList)Activator.CreateInstance(type);
            foreach (XElement li in xml.Elements("li"))
                list.Add(Read(type.GetGenericArguments()[0], li));
            return list;
        }
        object value = Activator.CreateInstance(xml.Attribute("Class") is XAttribute c ? FindType(c.Value) : type);
        Fill(value, xml);
        return value;
    }
}

public static class Translator
{
    /// <summary>The loaded Keyed text with {0}, {1}... filled in, or the key itself.</summary>
    public static string Translate(this string key, params object[] args) =>
        DefLoader.keyed.TryGetValue(key, out string text) ? string.Format(text, args) : key;
}

public readonly record struct IntVec3(int x, int z)
{
    public static IntVec3 operator +(IntVec3 a, IntVec3 b) => new IntVec3(a.x + b.x, a.z + b.z);

    public int DistanceToSquared(IntVec3 other) => (x - other.x) * (x - other.x) + (z - other.z) * (z - other.z);

    public bool InHorDistOf(IntVec3 other, float maxDist) => DistanceToSquared(other) <= maxDist * maxDist;

    public override string ToString() => $"({x}, {z})";
}

public static class GenAdj
{
    public static readonly IntVec3[] CardinalDirections = { new IntVec3(0, 1), new IntVec3(1, 0), new IntVec3(0, -1), new IntVec3(-1, 0) };
}

public struct Rot4
{
    public int AsInt;

    public static Rot4 Random => new Rot4 { AsInt = Rand.Range(0, 4) };
}

public enum ThingCategory { None, Filth }

public enum RegionType { Set_Passable }

public enum Gender { Male, Female }

public enum NameStyle { Full }

public enum PawnGenerationContext { NonPlayer, PlayerStarter }

/// <summary>A xorshift generator.</summary>
public static class Rand
{
    private static ulong state = (ulong)DateTime.Now.Ticks | 1;
    private static readonly Stack<ulong> stack = new Stack<ulong>();

    public static int Seed
    {
        set => state = (uint)value * 0x9E3779B97F4A7C15UL | 1;
    }

    public static float Value
    {
        get
        {
            state ^= state << 13;
            state ^= state >> 7;
            state ^= state << 17;
            return (state >> 40) / (float)(1 << 24);
        }
    }

    public static int Range(int min, int max) => min + (int)(Value * (max - min));

    public static float Range(float min, float max) => min + Value * (max - min);

    public static void PushState() => stack.Push(state);

    public static void PopState() => state = stack.Pop();

    public static int RandSeedForHour(Thing t, int salt) =>
        Gen.HashCombineInt(Gen.HashCombineInt(t.thingIDNumber, Find.TickManager.TicksGame / 2500), salt);

    /// <summary>Whether an event with mean time mtb (in mtbUnit ticks) happens within checkDuration ticks.</summary>
    public static bool MTBEventOccurs(float mtb, float mtbUnit, float checkDuration) =>
        Value < 1f - Mathf.Exp(-checkDuration / (mtb * mtbUnit));
}

public static class Gen
{
    public static int HashCombineInt(int seed, int value) => unchecked(seed ^ (value + (int)0x9E3779B9 + (seed << 6) + (seed >> 2)));
}

public static class GenCollection
{
    public static bool TryRandomElement<T>(this IEnumerable<T> source, out T result)
    {
        List<T> list = source.ToList();
        result = list.Count == 0 ? default : list[Rand.Range(0, list.Count)];
        return list.Count > 0;
    }
}

public class Name
{
    public Name(string full, bool numerical = false)
    {
        ToStringFull = full;
        Numerical = numerical;
    }

    public string ToStringFull { get; }

    public bool Numerical { get; }
}

public class TickManager
{
    public int TicksGame;
}

/// <summary>One running game: a faction for each FactionDef, its maps, the tick, letters and messages.</summary>
public class Game
{
    public readonly FactionManager factionManager = new FactionManager();
    public readonly LetterStack letterStack = new LetterStack();
    public readonly TickManager tickManager = new TickManager();
    public readonly List<string> messages = new List<string>();
    public readonly List<Map> maps = new List<Map>();

    public Game()
    {
        Current = this;
        factionManager.AllFactions.AddRange(DefDatabase<FactionDef>.AllDefs.Select(d => new Faction { def = d }));
    }

    public static Game Current { get; private set; }

    /// <summary>
    /// This stub ticks every spawned thing on every tick, over a copy of the list, so a thing
    /// spawned during this tick starts on the next one and one destroyed earlier in it is skipped;
    /// the host game ticks things by their ticker type, some only every 250 or 2000 ticks.
    /// </summary>
    public void Tick()
    {
        tickManager.TicksGame++;
        foreach (Map map in maps)
            foreach (Thing thing in map.things.ToList())
                if (thing.Spawned)
                    thing.Tick();
    }
}

public static class Find
{
    public static FactionManager FactionManager => Game.Current.factionManager;

    public static LetterStack LetterStack => Game.Current.letterStack;

    public static TickManager TickManager => Game.Current.tickManager;
}

public static class Messages
{
    /// <summary>
    /// This stub only records the text and ignores lookTarget and sound; the host game shows the
    /// message on screen.
    /// </summary>
    public static void Message(string text, Thing lookTarget, MessageSound sound) => Game.Current.messages.Add(text);
}

public readonly record struct TargetInfo(IntVec3 Cell, Map Map, bool allowNullMap = false);

public class Thing
{
    private static int nextId;
    public readonly int thingIDNumber = ++nextId;
    public ThingDef def;
    public Rot4 Rotation;
    private IntVec3 position;

    public Map Map { get; private set; }

    public bool Spawned => Map != null;

    public bool Destroyed { get; private set; }

    public Faction Faction { get; private set; }

    public IntVec3 Position
    {
        get => position;
        set
        {
            Map?.ThingsAt(position).Remove(this);
            position = value;
            Map?.ThingsAt(position).Add(this);
        }
    }

    public virtual string Label => def.label ?? def.defName;

    public override string ToString() => Label;

    /// <summary>
    /// This stub only sets the property and ignores recruiter; the host game's SetFaction does
    /// further bookkeeping, more of it for pawns.
    /// </summary>
    public void SetFaction(Faction newFaction, Pawn recruiter = null) => Faction = newFaction;

    public virtual void Tick() { }

    internal void SpawnAt(IntVec3 cell, Map map)
    {
        Map = map;
        Position = cell;
        map.things.Add(this);
        map.regionsDirty |= !def.passable;
    }

    public void Destroy()
    {
        if (Spawned)
        {
            Map.ThingsAt(position).Remove(this);
            Map.things.Remove(this);
            Map.designationManager.RemoveAllDesignationsOn(this);
            Map.regionsDirty |= !def.passable;
            Map = null;
        }
        Destroyed = true;
    }
}

public class Building : Thing { }

public static class GenSpawn
{
    /// <summary>
    /// This stub puts the thing on the given cell with no bounds check; the host game's Spawn logs
    /// an error and returns null for a cell outside the map.
    /// </summary>
    public static Thing Spawn(Thing thing, IntVec3 cell, Map map, Rot4 rot)
    {
        thing.Rotation = rot;
        thing.SpawnAt(cell, map);
        return thing;
    }
}

/// <summary>A connected area of passable cells; in this stand-in each room is one region.</summary>
public class Region
{
    public readonly List<IntVec3> Cells;

    public Region(List<IntVec3> cells) => Cells = cells;

    public IntVec3 RandomCell => Cells[Rand.Range(0, Cells.Count)];
}

public class Map
{
    public readonly int Size;
    public readonly List<Thing> things = new List<Thing>();
    public readonly MapPawns mapPawns;
    public readonly DesignationManager designationManager = new DesignationManager();
    public readonly HashSet<IntVec3> forbiddenCells = new HashSet<IntVec3>();
    internal bool regionsDirty = true;
    private static readonly List<Thing> NoThings = new List<Thing>();
    private readonly List<Thing>[] grid;
    private Region[] regionGrid;

    public Map(int size)
    {
        Size = size;
        grid = Enumerable.Range(0, size * size).Select(_ => new List<Thing>()).ToArray();
        mapPawns = new MapPawns(this);
        Game.Current.maps.Add(this);
    }

    public IntVec3 Center => new IntVec3(Size / 2, Size / 2);

    public IEnumerable<IntVec3> AllCells => Enumerable.Range(0, Size * Size).Select(i => new IntVec3(i / Size, i % Size));

    public bool InBounds(IntVec3 c) => c.x >= 0 && c.z >= 0 && c.x < Size && c.z < Size;

    public List<Thing> ThingsAt(IntVec3 c) => InBounds(c) ? grid[c.x * Size + c.z] : NoThings;

    public bool Passable(IntVec3 c) => InBounds(c) && ThingsAt(c).All(t => t.def.passable);

    public Region RegionAt(IntVec3 c)
    {
        if (regionsDirty)
        {
            regionGrid = new Region[Size * Size];
            foreach (IntVec3 start in AllCells.Where(c => Passable(c) && regionGrid[c.x * Size + c.z] == null))
            {
                var region = new Region(Flood(start, _ => false, out _).Keys.ToList());
                region.Cells.ForEach(cell => regionGrid[cell.x * Size + cell.z] = region);
            }
            regionsDirty = false;
        }
        return Passable(c) ? regionGrid[c.x * Size + c.z] : null;
    }

    /// <summary>The first step of a shortest walk to a cell that 'arrived' accepts, or null.</summary>
    public IntVec3? NextStepTowards(IntVec3 start, Predicate<IntVec3> arrived)
    {
        Dictionary<IntVec3, IntVec3> cameFrom = Flood(start, arrived, out IntVec3? found);
        if (found is not IntVec3 cell)
            return null;
        while (cell != start && cameFrom[cell] != start)
            cell = cameFrom[cell];
        return cell;
    }

    private Dictionary<IntVec3, IntVec3> Flood(IntVec3 start, Predicate<IntVec3> goal, out IntVec3? found)
    {
        var cameFrom = new Dictionary<IntVec3, IntVec3> { [start] = start };
        var open = new Queue<IntVec3>();
        open.Enqueue(start);
        found = null;
        while (open.Count > 0)
        {
            IntVec3 c = open.Dequeue();
            if (goal(c))
            {
                found = c;
                break;
            }
            foreach (IntVec3 next in GenAdj.CardinalDirections.Select(d => c + d))
                if (Passable(next) && cameFrom.TryAdd(next, c))
                    open.Enqueue(next);
        }
        return cameFrom;
    }
}

public class MapPawns
{
    private readonly Map map;

    public MapPawns(Map map) => this.map = map;

    public List<Pawn> SpawnedPawnsInFaction(Faction faction) => map.things.OfType<Pawn>().Where(p => p.Faction == faction).ToList();
}

public class Designation
{
    public Thing target;
    public DesignationDef def;
}

public class DesignationManager
{
    public readonly List<Designation> allDesignations = new List<Designation>();

    public IEnumerable<Designation> AllDesignationsOn(Thing t) => t == null ? Enumerable.Empty<Designation>() : allDesignations.Where(d => d.target == t);

    public Designation DesignationAt(IntVec3 c, DesignationDef def) => allDesignations.Find(d => d.def == def && d.target.Position == c);

    public void RemoveAllDesignationsOn(Thing t) => allDesignations.RemoveAll(d => d.target == t);
}

public static class GridsUtility
{
    public static Building GetFirstBuilding(this IntVec3 c, Map map) => (Building)map.ThingsAt(c).Find(t => t is Building);

    public static Plant GetPlant(this IntVec3 c, Map map) => (Plant)map.ThingsAt(c).Find(t => t is Plant);

    /// <summary>The building that fills the cell: the first that blocks the way.</summary>
    public static Building GetEdifice(this IntVec3 c, Map map) => (Building)map.ThingsAt(c).Find(t => t is Building && !t.def.passable);

    /// <summary>
    /// This stub forbids by one map-wide set of cells, the same for every pawn; the host game
    /// checks the pawn's allowed area.
    /// </summary>
    public static bool IsForbidden(this IntVec3 c, Pawn pawn) => pawn.Map.forbiddenCells.Contains(c);

    public static Region GetRegion(this Thing thing, RegionType allowedRegionTypes = RegionType.Set_Passable) => thing.Map?.RegionAt(thing.Position);

    public static Region GetRoom(this Thing thing, RegionType allowedRegionTypes) => thing.GetRegion(allowedRegionTypes);
}

public enum ThingRequestGroup { Filth }

public readonly record struct ThingRequest(ThingRequestGroup group)
{
    public static ThingRequest ForGroup(ThingRequestGroup group) => new ThingRequest(group);

    public bool Accepts(Thing t) => group == ThingRequestGroup.Filth && t.def.category == ThingCategory.Filth;
}

public struct TraverseParms
{
    public Pawn pawn;

    public static TraverseParms For(Pawn pawn) => new TraverseParms { pawn = pawn };
}

public static class GenClosest
{
    /// <summary>
    /// This stub ignores traverseParams, so the searching pawn's own limits never filter
    /// candidates; the host game uses it to decide what that pawn can reach.
    /// </summary>
    public static Thing ClosestThingReachable(IntVec3 root, Map map, ThingRequest thingReq, PathEndMode peMode, TraverseParms traverseParams, float maxDistance, Predicate<Thing> validator) =>
        map.things.Where(t => thingReq.Accepts(t) && t.Position.InHorDistOf(root, maxDistance) && validator(t))
            .OrderBy(t => t.Position.DistanceToSquared(root))
            .FirstOrDefault(t => map.NextStepTowards(root, c => Toils_Goto.Reached(c, t, peMode)) != null);
}

public class Pawn : Thing
{
    public PawnKindDef kindDef;
    public Gender gender;
    public Pawn_AgeTracker ageTracker = new Pawn_AgeTracker();
    public Pawn_MindState mindState = new Pawn_MindState();
    public Pawn_JobTracker jobs = new Pawn_JobTracker();
    public Pawn_NeedsTracker needs = new Pawn_NeedsTracker();
    public Pawn_InteractionsTracker interactions;
    public Pawn_PlayerSettings playerSettings = new Pawn_PlayerSettings();
    public Pawn_TrainingTracker training = new Pawn_TrainingTracker();
    public Pawn_HealthTracker health = new Pawn_HealthTracker();
    public Pawn_RecordsTracker records = new Pawn_RecordsTracker();
    public Pawn_RelationsTracker relations = new Pawn_RelationsTracker();
    public Pawn_SkillTracker skills = new Pawn_SkillTracker();

    public Pawn() => interactions = new Pawn_InteractionsTracker(this);

    public Name Name { get; set; }

    public RaceProperties RaceProps => def.race;

    public Job CurJob => jobs.curJob;

    public bool InMentalState => mindState.mentalStateHandler.CurStateDef != null;

    public override string Label => Name?.ToStringFull ?? kindDef.label;

    public override void Tick()
    {
        if (CurJob == null)
            jobs.TryFindAndStartJob(this);
        else
            jobs.curDriver.DriverTick();
    }
}

public class Pawn_AgeTracker
{
    public float AgeBiologicalYears { get; set; }

    public float AgeChronologicalYears { get; set; }
}

public class Pawn_MindState
{
    public readonly Dictionary<int, int> thinkData = new Dictionary<int, int>();
    public readonly MentalStateHandler mentalStateHandler = new MentalStateHandler();
}

public class MentalStateHandler
{
    public MentalStateDef CurStateDef { get; private set; }

    /// <summary>
    /// This stub refuses only while another state is active; the host game's version takes more
    /// arguments and can also refuse when the state's worker says it cannot occur for the pawn.
    /// </summary>
    public bool TryStartMentalState(MentalStateDef stateDef)
    {
        if (CurStateDef != null)
            return false;
        CurStateDef = stateDef;
        return true;
    }
}

// The host's trackers that the mod hands from one pawn to another; it reads nothing in them.
public class Pawn_PlayerSettings { }

public class Pawn_TrainingTracker { }

public class Pawn_HealthTracker { }

public class Pawn_RecordsTracker { }

public class Pawn_RelationsTracker { }

public class Pawn_SkillTracker { }

public static class PawnLabelUtility
{
    public static string LabelIndefinite(this Pawn pawn) =>
        ("aeiou".Contains(char.ToLowerInvariant(pawn.Label[0])) ? "an " : "a ") + pawn.Label;
}

public class PawnGenerationRequest
{
    public readonly PawnKindDef KindDef;
    public readonly Faction Faction;
    public Gender? FixedGender;
    public float? FixedBiologicalAge;
    public float? FixedChronologicalAge;

    public PawnGenerationRequest(PawnKindDef kind, Faction faction)
    {
        KindDef = kind;
        Faction = faction;
    }

    // The host's two long forms as the mod calls them. The stand-in reads the kind, the faction,
    // a fixed gender and fixed ages; it takes the other options and ignores them.
    public PawnGenerationRequest(PawnKindDef kind, Faction faction, PawnGenerationContext context, int tile, bool option1, bool option2, bool option3, bool option4, bool option5, bool option6, float number1,
        bool option7, bool option8, bool option9, bool option10, bool option11, object other1, object other2, object other3, Gender? fixedGender, object other4, object other5)
        : this(kind, faction) => FixedGender = fixedGender;

    public PawnGenerationRequest(PawnKindDef kind, Faction faction, PawnGenerationContext context, int tile, bool option1, bool option2, bool option3, bool option4, bool option5, bool option6, float number1,
        bool option7, bool option8, bool option9, bool option10, bool option11, bool option12, bool option13, object other1, object other2, float number2 = 0f, float? fixedBiologicalAge = null, float? fixedChronologicalAge = null)
        : this(kind, faction)
    {
        FixedBiologicalAge = fixedBiologicalAge;
        FixedChronologicalAge = fixedChronologicalAge;
    }
}

public static class PawnGenerator
{
    /// <summary>
    /// This stub returns the pawn unspawned, with only race, kind, gender, ages, faction and, for
    /// humanlike races, a name; the host game's generator also gives it backstories, traits, skills
    /// and health.
    /// </summary>
    public static Pawn GeneratePawn(PawnGenerationRequest request)
    {
        var pawn = new Pawn { def = request.KindDef.race, kindDef = request.KindDef };
        pawn.gender = request.FixedGender ?? (Rand.Value < 0.5f ? Gender.Male : Gender.Female);
        pawn.ageTracker.AgeBiologicalYears = request.FixedBiologicalAge ?? (pawn.RaceProps.Humanlike ? Rand.Range(16f, 60f) : Rand.Range(1f, 15f));
        pawn.ageTracker.AgeChronologicalYears = request.FixedChronologicalAge ?? pawn.ageTracker.AgeBiologicalYears;
        pawn.SetFaction(request.Faction);
        if (pawn.RaceProps.Humanlike)
            pawn.Name = PawnBioAndNameGenerator.GeneratePawnName(pawn, NameStyle.Full);
        return pawn;
    }
}
