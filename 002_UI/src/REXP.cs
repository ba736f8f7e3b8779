/*
 * Row type for EasySQLiteManager keyed by Level, pairing each level with an Exp value and three
 * long stats.
 */
using UnityEngine;

public class REXP {

	[EasySQLiteManager.PrimaryKey]
	public int  Level { get; set; }

	public long  Exp { get; set; }

	public long  ATK { get; set; }

	public long  SPD { get; set; }

	public long  RATE { get; set; }
}
