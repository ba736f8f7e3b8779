/*
 * Carries status values as plain properties with no logic: drop, gain, experience, success, sale,
 * price and cost-cut rates, along with two counts and a burst flag.
 */
using UnityEngine;

public class TSTATUS
{
    #region | Attribute |
    public float ItemDropRate { get; set; }
    public int ItemDropCnt { get; set; }
    public float OrRate { get; set; }
    public float ExpRate { get; set; }
    public float SuccessRate { get; set; }
    public float SaleRate { get; set; }
    public float PriceRate { get; set; }
    public int SaleCount { get; set; }
    public float CostCutRate { get; set; }
    public bool IsBurst { get; set; }
    #endregion
}
