/*
 * Adds the fire-arrow logic only to combat missions at night that are field battles, sieges or
 * custom battles.
 */
using System.Linq;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace Perfect_Fire_Arrows
{
    public class Main : MBSubModuleBase
    {
        public override void OnMissionBehaviourInitialize(Mission mission)
        {
            base.OnMissionBehaviourInitialize(mission);

            bool combat = Mission.Current.CombatType == Mission.MissionCombatType.Combat;


            // The range wraps past midnight, so times of 22.5 and 2.0 count as night while 4.0 and
            // 19.9 do not.
            bool night = (Mission.Current.Scene.TimeOfDay >= 20.0f || Mission.Current.Scene.TimeOfDay < 4.0f);

            // The non-short-circuit & on two bools gives the same result as &&.
            if (combat & night)
            {
                if (Mission.Current.IsFieldBattle)
                {
                    mission.AddMissionBehaviour(new FireArrowLogic());
                }
                else if (Mission.Current.MissionLogics.OfType<SiegeMissionController>().Any())
                {
                    mission.AddMissionBehaviour(new FireArrowLogic());
                }

                else if (Mission.Current.MissionLogics.OfType<CustomBattleAgentLogic>().Any())
                {
                    mission.AddMissionBehaviour(new FireArrowLogic());
                }
            }
            
        }
    }
}
