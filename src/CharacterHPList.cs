using UnityEngine;

public class CharacterHPList00 : CharacterHPList // 생성될 Instance 이름
{
}
public class CharacterHPList01 : CharacterHPList // 생성될 Instance 이름
{
}
public class CharacterHPList02 : CharacterHPList // 생성될 Instance 이름
{
}
public class CharacterHPList03 : CharacterHPList // 생성될 Instance 이름
{
}
public class CharacterHPList04 : CharacterHPList // 생성될 Instance 이름
{
}

public class CharacterHPList : DataClassBase
{	
	[System.Serializable]
	public class InnerClass 
	{
		[SerializeField]
		private int m_HitPoint;		// 체력

		
		public int HitPoint { get {return m_HitPoint;} set {m_HitPoint=value;}}
	} // End InnerClass

	[SerializeField]
	private InnerClass[] m_Param;
	public InnerClass[] Param { get {return m_Param;}}
} // End CharacterHPList
