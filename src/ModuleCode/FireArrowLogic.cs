/*
 * Gives bow-armed archers a fire effect on the hand and on their arrows during a mission. Agents
 * in ranged or horse-archer formation groups whose first weapon found in slots 0–3 is a bow are
 * queued in Archer0. Each tick, queued agents who are wielding a bow get a "ready" flame on the
 * main-hand bone and move to Archer1. Archer1 agents who stop wielding a bow lose all particle
 * systems and go back to Archer0. Inactive agents are dropped from both lists. On each shot, the
 * shooter's particles are cleared, bow missiles from that shooter get a shoot effect, and the
 * ready flame is re-attached.
 */
using System.Collections.Generic;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using static TaleWorlds.MountAndBlade.Mission;

namespace Perfect_Fire_Arrows
{
    public class FireArrowLogic : MissionLogic
    {
        /// <summary>
        /// Local frame for the ready flame, passed by ref to both attach calls so the flame sits at
        /// the same offset each time.
        /// </summary>
        private MatrixFrame matrixFrame = new MatrixFrame(Mat3.Identity, new Vec3(-0.8f, -0.36f, 0.1f, -1f)).Elevate(0f);
        /// <summary>
        /// Archer0 holds tracked bow users without a ready flame, and Archer1 holds those that have
        /// one.
        /// </summary>
        private List<Agent> Archer0 = new List<Agent>();
        private List<Agent> Archer1 = new List<Agent>();
        private List<Agent> Archer2 = new List<Agent>();
        private List<Agent> Archer3 = new List<Agent>();

        public override void OnAgentBuild(Agent agent, Banner banner)
        {
            base.OnAgentBuild(agent, banner);


            if (agent.IsHuman)
            {
                int formationGroup = agent.Character.DefaultFormationGroup; // 1 for Ranged 3 for Horse Archers
                if (formationGroup == 1 || formationGroup == 3)
                {
                    // Scans the four weapon slots in order. The first bow queues the agent and
                    // stops the scan, while a bolt stops it without queueing. For example, bolts
                    // in slot 0 and a bow in slot 1 leave the agent untracked.
                    for (sbyte i = 0; i < 4; i++)
                    {
                        if (!agent.Equipment[(EquipmentIndex)i].IsEmpty)
                        {
                            if (agent.Equipment[(EquipmentIndex)i].Item.PrimaryWeapon.WeaponClass == WeaponClass.Bow)
                            {
                                this.Archer0.Add(agent);
                                break;
                            }
                            else if (agent.Equipment[(EquipmentIndex)i].Item.PrimaryWeapon.WeaponClass == WeaponClass.Bolt)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        public override void OnAgentShootMissile(Agent shooterAgent, EquipmentIndex weaponIndex, Vec3 position, Vec3 velocity, Mat3 orientation, bool hasRigidBody, int forcedMissileIndex)
        {
            GameEntity entety = shooterAgent.AgentVisuals.GetEntity();
            // Clears every particle system on the shooter's entity, including the hand flame,
            // before new effects are added.
            entety.RemoveAllParticleSystems();


            // Missiles are matched by shooter, and the shoot effect is added only while that
            // shooter wields a bow.
            foreach (Missile missile in Mission.Current.Missiles)
            {
                if (missile.ShooterAgent == shooterAgent && shooterAgent.WieldedWeapon.HasAnyUsageWithWeaponClass(WeaponClass.Bow))
                {
                    missile.Entity.AddParticleSystemComponent("mod_fire_arrow_shoot");
                }
            }

            // Re-attaches the ready flame to the main-hand bone for bow users; a crossbow shot
            // ends here with the hand left cleared.
            if (shooterAgent.WieldedWeapon.HasAnyUsageWithWeaponClass(WeaponClass.Bow))
            {
                ParticleSystem fireArrow = ParticleSystem.CreateParticleSystemAttachedToEntity("mod_fire_arrow_ready", entety, ref matrixFrame);
                shooterAgent.AgentVisuals.GetSkeleton().AddComponentToBone(Game.Current.HumanMonster.MainHandItemBoneIndex, fireArrow);
            }
            else if (shooterAgent.WieldedWeapon.HasAnyUsageWithWeaponClass(WeaponClass.Crossbow))
            {
                return;
            }            
        }


        public override void OnMissionTick(float dt)
        {
            base.OnMissionTick(dt);
            if (this.Archer0 != null)
            {
                // Removals are collected and applied after the loop, because removing from Archer0
                // while enumerating it would throw.
                List<Agent> CollectGarbage = new List<Agent>();
                foreach (Agent agent in this.Archer0)
                {
                    if (agent == null)
                    {   
                    
                    }
                    else if (agent != null && !agent.IsActive())
                    {
                        // Inactive agents are dropped without touching their visuals.
                        CollectGarbage.Add(agent);
                    }
                    else if (agent.WieldedWeapon.HasAnyUsageWithWeaponClass(WeaponClass.Bow))
                    { 
                        GameEntity entety = agent.AgentVisuals.GetEntity();

                        ParticleSystem fireArrow = ParticleSystem.CreateParticleSystemAttachedToEntity("mod_fire_arrow_ready", entety, ref matrixFrame);
                        agent.AgentVisuals.GetSkeleton().AddComponentToBone(Game.Current.HumanMonster.MainHandItemBoneIndex, fireArrow);
                        // Moving the agent to Archer1 keeps the flame from being attached again on
                        // every later tick.
                        this.Archer1.Add(agent);


                        CollectGarbage.Add(agent);
                    }
                }
                CollectGarbage.ForEach(agent => this.Archer0.Remove(agent));

            }


            if (this.Archer1 != null)
            {
                List<Agent> CollectGarbage = new List<Agent>();
                foreach (Agent agent in this.Archer1)
                {
                    if (agent == null)
                    {

                    }
                    else if (agent != null && !agent.IsActive())
                    {
                        CollectGarbage.Add(agent);
                    }
                    else if (!agent.WieldedWeapon.HasAnyUsageWithWeaponClass(WeaponClass.Bow))
                    {
                        // The agent switched away from a bow, so its flame is removed and it
                        // returns to Archer0 to be lit again when a bow is wielded once more.
                        GameEntity entety = agent.AgentVisuals.GetEntity();
                        entety.RemoveAllParticleSystems();

                        this.Archer0.Add(agent);
                        CollectGarbage.Add(agent);
                    }

                }
                CollectGarbage.ForEach(agent => this.Archer1.Remove(agent));
            }
        }
    }
}
