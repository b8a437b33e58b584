/*
 * Holds serialized character rows with an index, name and description message keys, and speed and
 * point-bonus values that default to 1.
 */
using UnityEngine;

internal class CharacterListImporterUtil
{
	public static readonly string KEY_WORD = "???????????????";
}

public class CharacterList : DataClassBase
{	
	[System.Serializable]
	public class InnerClass 
	{
		private const string SPRITE_HEADER = "character_";

		[SerializeField]
		private int m_Index;		// 인덱스

		[SerializeField]
		private string m_NameMsgKey = string.Empty;		// 이름메세지Key

		[SerializeField]
		private string m_DesMsgKey = string.Empty;		// 설명메세지Key

		[SerializeField]
		private float m_Speed = 1.0f;		// 속도

		[SerializeField]
		private float m_PointBonus = 1.0f;		// 포인트보너스

		
		public int Index { get {return m_Index;} set {m_Index=value;}}
		public string NameMsgKey { get {return m_NameMsgKey;} set {m_NameMsgKey=value;}}
		public string DesMsgKey { get {return m_DesMsgKey;} set {m_DesMsgKey=value;}}
		public float Speed { get {return m_Speed;} set {m_Speed=value;}}
		public float PointBonus { get {return m_PointBonus;} set {m_PointBonus=value;}}
		/// <summary>
		/// The index is zero-padded to two digits: 3 gives "character_03", 12 gives "character_12",
		/// and 123 keeps all three digits.
		/// </summary>
		public string SpriteName { get {return SPRITE_HEADER + m_Index.ToString().PadLeft(2, '0');} }
	} // End InnerClass

	[SerializeField]
	private InnerClass[] m_Param;
	/// <summary>
	/// Returns the serialized array itself, so edits made through it change the stored data.
	/// </summary>
	public InnerClass[] Param { get {return m_Param;}}
} // End CharacterList
