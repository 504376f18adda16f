/*
 * Runs the Perfect_Fire_Arrows Main against stub missions and checks when fire-arrow effects
 * appear, judged by the particle systems left on agent and missile entities. Open lets Main add
 * its logics, and Join adds agents so that those logics see OnAgentBuild. Ticks and shots then
 * drive the logics, and Flames reads the result.
 */
using System.Linq;
using Perfect_Fire_Arrows;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using Xunit;
using static TaleWorlds.Core.EquipmentIndex;
using static TaleWorlds.Core.WeaponClass;

public class FireArrowTests
{
    const string Ready = "mod_fire_arrow_ready@5";
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets a fresh night field battle.
    /// </summary>
    readonly Mission mission = Open(22f, "field", true);

    static Mission Open(float hour, string kind, bool combat)
    {
        var mission = new Mission(combat ? Mission.MissionCombatType.Combat : Mission.MissionCombatType.NoCombat, hour, kind);
        new Main().OnMissionBehaviourInitialize(mission);
        return mission;
    }

    Agent Join(int group, bool isHuman, params WeaponClass?[] weapons)
    {
        var agent = new Agent(group, isHuman, weapons);
        mission.AddAgent(agent);
        return agent;
    }

    static string Flames(Agent agent) => string.Join(",", agent.AgentVisuals.GetEntity().ParticleSystems.Select(system => $"{system.Name}@{system.Bone}"));

    /// <summary>
    /// Hour 3.9 expects the logic and 4 does not, so the night boundary is expected to fall between
    /// them. Arena is neither a field battle nor one that adds a siege or custom logic.
    /// </summary>
    [Theory]
    [InlineData(22f, "field", true, true)]
    [InlineData(20f, "siege", true, true)]
    [InlineData(3.9f, "custom", true, true)]
    [InlineData(4f, "field", true, false)]
    [InlineData(22f, "field", false, false)]
    [InlineData(22f, "arena", true, false)]
    public void AddsFireArrowsToNightBattlesOnly(float hour, string kind, bool combat, bool added)
    {
        Assert.Equal(added, Open(hour, kind, combat).MissionLogics.OfType<FireArrowLogic>().Any());
    }

    [Fact]
    public void FindsBowArchersOnly()
    {
        // Carries Bolt in slot 0 but wields the bow in slot 1, and is still expected to stay
        // unlit, like the formation-group-0 and non-human bow users.
        var crossbowman = Join(1, true, Bolt, Bow);
        crossbowman.WieldedIndex = Weapon1;
        Agent[] agents = [Join(1, true, Bow), Join(3, true, null, Bow), crossbowman, Join(0, true, Bow), Join(1, false, Bow)];
        mission.Tick(0.1f);
        Assert.Equal([Ready, Ready, "", "", ""], agents.Select(Flames));
    }

    [Fact]
    public void BowHandBurnsWhileTheBowIsWielded()
    {
        Agent archer = Join(3, true, Bow, OneHandedSword), fallen = Join(1, true, Bow);
        fallen.Killed = true;
        mission.Tick(0.1f);
        // A second tick must not add a second flame, so Flames still reads one entry.
        mission.Tick(0.1f);
        Assert.Equal(Ready, Flames(archer));
        archer.WieldedIndex = Weapon1;
        mission.Tick(0.1f);
        Assert.Equal("", Flames(archer));
        archer.WieldedIndex = Weapon0;
        mission.Tick(0.1f);
        Assert.Equal([Ready, ""], new[] { archer, fallen }.Select(Flames));
    }

    [Fact]
    public void BowShotsBurnAndCrossbowShotsDoNot()
    {
        Agent archer = Join(1, true, Bow), crossbowman = Join(1, true, Crossbow, Bolt);
        mission.Tick(0.1f);
        mission.Shoot(archer);
        mission.Shoot(crossbowman);
        Assert.Equal([Ready, ""], new[] { archer, crossbowman }.Select(Flames));
        // Missiles keeps the shooting order, so index 0 is the archer's missile.
        Assert.Equal("mod_fire_arrow_shoot", Assert.Single(mission.Missiles[0].Entity.ParticleSystems).Name);
        Assert.Empty(mission.Missiles[1].Entity.ParticleSystems);
    }
}
