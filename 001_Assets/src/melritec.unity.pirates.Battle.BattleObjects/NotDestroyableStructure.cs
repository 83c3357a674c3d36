/*
 * A base object that adds a structure type and a level. Init stores both after the base Init; only
 * the structure type is exposed.
 */
namespace melritec.unity.pirates.Battle.BattleObjects
{
	public class NotDestroyableStructure : BaseObject
	{
		private StructureTypes m_StructureType;
		private int 		m_Level;

		public void Init(int id, ObjectTypes objectType, Point mapPt, StructureTypes structureType, int level)
		{
			Init(id, objectType, mapPt);
			m_StructureType = structureType;
			m_Level = level;
		}

		public StructureTypes StructureType
		{
			get 
			{
				return m_StructureType;
			}
		}
	}
}
