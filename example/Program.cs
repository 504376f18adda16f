// Does the game's part through stubs/: loads the module as SubModule.xml says and plays a short fight.
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using static TaleWorlds.Core.WeaponClass;

// Runs the module outside the game. It reads the first SubModule's DLLName and SubModuleClassType
// from SubModule.xml, creates that class by reflection and hands it a mission. It then adds four
// agents, ticks and shoots, and after every step prints each agent's and missile's particle
// systems. The working directory is set to the build folder first so that both relative paths
// resolve there.
Directory.SetCurrentDirectory(AppContext.BaseDirectory);
var subModule = XElement.Load("SubModule.xml").Element("SubModules").Element("SubModule");
string Value(string name) => subModule.Element(name).Attribute("value").Value;
var module = (MBSubModuleBase)Assembly.LoadFrom(Value("DLLName")).CreateInstance(Value("SubModuleClassType"));
// args[0] is the scene's time of day and args[1] the mission kind, which the stub turns into a
// field battle or an added siege or custom logic, as in "22 field".
var mission = new Mission(Mission.MissionCombatType.Combat, float.Parse(args[0]), args[1]);
module.OnMissionBehaviourInitialize(mission);

// The horse archer's slot 0 is null, so it starts on the bow in Weapon1, and its sword is Weapon2.
Agent archer = new(1, true, Bow), horseArcher = new(3, true, null, Bow, OneHandedSword), crossbowman = new(1, true, Crossbow, Bolt);
var names = new Dictionary<Agent, string> { [archer] = "bow archer", [horseArcher] = "horse archer", [crossbowman] = "crossbowman", [new(0, true, OneHandedSword)] = "infantryman" };
foreach (var agent in names.Keys) mission.AddAgent(agent);

void Show(string what)
{
    Console.WriteLine(what);
    foreach (var (who, entity) in names.Select(agent => (agent.Value, agent.Key.AgentVisuals.GetEntity()))
        .Concat(mission.Missiles.Select(missile => ("missile of " + names[missile.ShooterAgent], missile.Entity))))
        Console.WriteLine($"  {who}:" + string.Concat(entity.ParticleSystems.Select(system => $" {system.Name} {system.Bone}")));
}
void Tick(string what) { mission.Tick(0.1f); Show(what); }
void Shoot(Agent shooter) { mission.Shoot(shooter); Show(names[shooter] + " shoots"); }

Tick("tick");
Shoot(archer);
Shoot(crossbowman);
horseArcher.WieldedIndex = EquipmentIndex.Weapon2;
Tick("horse archer takes its sword, tick");
horseArcher.WieldedIndex = EquipmentIndex.Weapon1;
Tick("horse archer takes its bow back up, tick");
