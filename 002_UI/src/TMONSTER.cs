/*
 * Holds one battle monster: its RMONSTER and RITEM records, sprite, index, current HP, door flag
 * and automatic recovery amount. It has no logic.
 */
using UnityEngine;

public class TMONSTER
{
    #region | Attribute |

    public RMONSTER recRMONSTER { get; set; }

    public RITEM recRITEM { get; set; }

    public Sprite sprMonster { get; set; }

    public int Index { get; set; }

    public long Hp { get; set; }

    public bool IsDoor { get; set; }

    public long AutoRecoverValue { get; set; }
    #endregion
}
