// Stand-in for the game's missions and agents: only what the module calls.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade;

public class MBSubModuleBase { public virtual void OnMissionBehaviourInitialize(Mission mission) { } }
public class MissionLogic
{
    public virtual void OnAgentBuild(Agent agent, Banner banner) { }
    public virtual void OnAgentShootMissile(Agent shooterAgent, EquipmentIndex weaponIndex, Vec3 position, Vec3 velocity, Mat3 orientation, bool hasRigidBody, int forcedMissileIndex) { }
    public virtual void OnMissionTick(float dt) { }
}
public class SiegeMissionController : MissionLogic;
public class CustomBattleAgentLogic : MissionLogic;

public class Mission
{
    public enum MissionCombatType { Combat, NoCombat }
    public class Missile { public Agent ShooterAgent; public GameEntity Entity = new(); }

    public static Mission Current;
    public MissionCombatType CombatType;
    public Scene Scene = new();
    public bool IsFieldBattle;
    public List<MissionLogic> MissionLogics = [];
    public List<Missile> Missiles = [];

    public Mission(MissionCombatType combatType, float timeOfDay, string kind)
    {
        (CombatType, Scene.TimeOfDay, IsFieldBattle, Current) = (combatType, timeOfDay, kind == "field", this);
        if (kind == "siege") AddMissionBehaviour(new SiegeMissionController());
        if (kind == "custom") AddMissionBehaviour(new CustomBattleAgentLogic());
    }

    public void AddMissionBehaviour(MissionLogic logic) => MissionLogics.Add(logic);
    public void AddAgent(Agent agent) => MissionLogics.ForEach(logic => logic.OnAgentBuild(agent, null));
    public void Tick(float dt) => MissionLogics.ForEach(logic => logic.OnMissionTick(dt));
    public void Shoot(Agent shooter)
    {
        Missiles.Add(new() { ShooterAgent = shooter });
        // Position and velocity go out as zero vectors and the missile index as -1 here, whereas
        // the game passes the missile's real launch values.
        MissionLogics.ForEach(logic => logic.OnAgentShootMissile(shooter, shooter.WieldedIndex, default, default, Mat3.Identity, false, -1));
    }
}

public struct MissionWeapon
{
    public ItemObject Item;
    public bool IsEmpty => Item == null;
    /// <summary>
    /// Checks only the primary weapon's class, unlike the game, which tests every usage of the
    /// item.
    /// </summary>
    public bool HasAnyUsageWithWeaponClass(WeaponClass weaponClass) => Item?.PrimaryWeapon.WeaponClass == weaponClass;
}
public class MissionEquipment(ItemObject[] items) { public MissionWeapon this[EquipmentIndex index] => new() { Item = items.ElementAtOrDefault((int)index) }; }

public class AgentVisuals(GameEntity entity, Skeleton skeleton)
{
    public GameEntity GetEntity() => entity;
    public Skeleton GetSkeleton() => skeleton;
}

// Joins wielding its first weapon; null is an empty slot.
public class Agent(int formationGroup, bool isHuman, params WeaponClass?[] weapons)
{
    public BasicCharacterObject Character = new() { DefaultFormationGroup = formationGroup };
    public bool IsHuman = isHuman, Killed;
    public MissionEquipment Equipment = new([.. weapons.Select(weapon => weapon == null ? null : new ItemObject { PrimaryWeapon = new() { WeaponClass = weapon.Value } })]);
    public AgentVisuals AgentVisuals = new(new(), new());
    public EquipmentIndex WieldedIndex = (EquipmentIndex)System.Array.FindIndex(weapons, weapon => weapon != null);
    public MissionWeapon WieldedWeapon => Equipment[WieldedIndex];
    public bool IsActive() => !Killed;
}
