/*
 * A table of level sets; each row holds one background index that can be changed, while the row
 * array can only be read.
 */
using UnityEngine;

public class LevelSetList : DataClassBase
{
	[System.Serializable]
	public class InnerClass
	{
		[SerializeField]
		private int m_BackgroundIndex;		// 背景インデックス

		public int BackgroundIndex { get {return m_BackgroundIndex;} set {m_BackgroundIndex=value;}}
	} // End InnerClass

	[SerializeField]
	private InnerClass[] m_Param;
	public InnerClass[] Param { get {return m_Param;}}
} // End LevelSetList
