// Stand-in for the game's library, core and engine types: only what the module calls.
using System.Collections.Generic;
using TaleWorlds.Library;

namespace TaleWorlds.Library
{
    public record struct Vec3(float x, float y, float z, float w);
    /// <summary>
    /// Identity is the default all-zero matrix here, unlike the game, where it is the identity
    /// rotation.
    /// </summary>
    public struct Mat3 { public static Mat3 Identity => default; }
    public record struct MatrixFrame(Mat3 rotation, Vec3 origin) { public MatrixFrame Elevate(float amount) => this with { origin = origin with { z = origin.z + amount } }; }
}

namespace TaleWorlds.Core
{
    public enum EquipmentIndex { Weapon0, Weapon1, Weapon2 }
    public enum WeaponClass { OneHandedSword, Bow, Bolt, Crossbow }
    public class WeaponComponentData { public WeaponClass WeaponClass; }
    public class ItemObject { public WeaponComponentData PrimaryWeapon; }
    public class BasicCharacterObject { public int DefaultFormationGroup; }
    public class Banner;
    public class Monster { public sbyte MainHandItemBoneIndex = 5; }
    public class Game { public static Game Current = new(); public Monster HumanMonster = new(); }
}

namespace TaleWorlds.Engine
{
    public class Scene { public float TimeOfDay; }
    public class Skeleton { public void AddComponentToBone(int boneIndex, ParticleSystem component) => component.Bone = boneIndex; }
    public class GameEntity
    {
        public List<ParticleSystem> ParticleSystems = [];
        public ParticleSystem AddParticleSystemComponent(string name) { ParticleSystem system = new() { Name = name }; ParticleSystems.Add(system); return system; }
        public void RemoveAllParticleSystems() => ParticleSystems.Clear();
    }
    public class ParticleSystem
    {
        public string Name;
        public int? Bone;
        /// <summary>
        /// Ignores the frame, unlike the game, which places the system at it.
        /// </summary>
        public static ParticleSystem CreateParticleSystemAttachedToEntity(string name, GameEntity entity, ref MatrixFrame frame) => entity.AddParticleSystemComponent(name);
    }
}
