/*
 * When the attack motion exits, it puts the character back into the Wait action, except when no
 * HomeManager exists or the battle mode is Run.
 */
using UnityEngine;

public class HomeBattleCharacterManager : MonoBehaviour
{
    public void OnExitAttackMotion()
    {
        var myHomeManager = HomeManager.GetInstance();
        if(myHomeManager == null)
        {
            return;
        }

        if (HomeManager.BattleMode == CommonFunction.BattleMode.Run)
        {
            return;
        }

        myHomeManager.SetCharaActionKbn(CommonFunction.ActionKbn.Wait);
    }
}
