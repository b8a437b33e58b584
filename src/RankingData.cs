/*
 * One ranking entry: an integer rank, a name, and score and record held as strings.
 */
using UnityEngine;
using System.Collections;
using Hashtable = System.Collections.Hashtable;

public struct RankingData
{
	public int rank;
	public string name;
	public string score;
	public string track_record;
}
