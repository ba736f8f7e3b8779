/*
 * Carries a character's ECHARA and REXP records with derived attack, speed and rate values, item
 * and fossil lists, and timing values, as plain properties with no logic.
 */
using UnityEngine;
using System.Collections.Generic;

public class TCHARA
{
    public ECHARA recECHARA { get; set; }

    public REXP recREXP { get; set; }

    public long Atk { get; set; }

    public long Spd { get; set; }

    public long Rate { get; set; }

    public float CriRate { get; set; }

    public long CriAtk { get; set; }

    public float DoubleAttackRate { get; set; }

    public float DeathAttackRate { get; set; }

    public float DeffenceRate { get; set; }

    public List<EITEM> KasekiList { get; set; }     //化石リスト

    public List<EITEM> ItemList { get; set; }       //アイテムリスト

    public bool IsUpdateAfterSelect { get; set; }

    public float AimRunningTime { get; set; }

    public float AttackTime { get; set; }
}
