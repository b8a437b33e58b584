using UnityEngine;

/// <summary>
/// Empty subclasses only give each table its own type; all data lives in CharacterExpList.
/// </summary>
public class CharacterExpList00 : CharacterExpList // 생성될 Instance 이름
{
}
public class CharacterExpList01 : CharacterExpList // 생성될 Instance 이름
{
}
public class CharacterExpList02 : CharacterExpList // 생성될 Instance 이름
{
}
public class CharacterExpList03 : CharacterExpList // 생성될 Instance 이름
{
}
public class CharacterExpList04 : CharacterExpList // 생성될 Instance 이름
{
}

public class CharacterExpList : DataClassBase
{	
	[System.Serializable]
	public class InnerClass 
	{
		[SerializeField]
		private int m_NextExp;		// 다음경험치

		
		public int NextExp { get {return m_NextExp;} set {m_NextExp=value;}}
	} // End InnerClass

	[SerializeField]
	private InnerClass[] m_Param;
	public InnerClass[] Param { get {return m_Param;}}
} // End CharacterExpList
