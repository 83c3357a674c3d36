/*
 * Shows short localized notices on the island UI camera. Each notice is cloned from a template
 * label and placed above the ones already showing, then destroyed five seconds later by a
 * coroutine that also removes it from the stack list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace melritec.unity.pirates.island
{
	public class StringShow : MonoBehaviour
	{
		public enum StringsType
		{
			RequestStorage,
			RequestRum,
			RequestShips,
			ShipInRepair,
			ShipIsUpgrading,
            ShipIsBuilding,
            TileRequest,
            LabRequest,
            SkillUpgrading,
            NoShipsAvailable,
            UpgradePort,
            RevangeEnemyOnShield,
            RevangeEnemyIsOnline,
            RevangeEnemyIsUnderAttack,
            RevangeEnemyIsObserve,
            RequestStorageNoWarehouse,
            RequestStorageWarehouseLastLevel,
			ItemBought,
			StructureBought,
			WarehouseFull
		}

        /// <summary>
        /// Looked up by the enum's integer value, so the order must match StringsType exactly. Some
        /// keys differ from the enum names, for example TileRequest uses "TilesRequest", so a new
        /// enum member needs an entry here at the same position.
        /// </summary>
        string[] m_string = {"RequestStorage",
								"RequestRum",
								"RequestShips",
								"ShipInRepair",
								"ShipIsUpgrading",
                                "ShipIsBuilding",
								"TilesRequest",
								"LabRequest",
								"SkillIsUpgrading",
								"NoShipsAvailable",
								"UpgradePortRequest",
								"RevangeEnemyOnShield",
								"RevangeEnemyIsOnline",
								"RevangeEnemyIsUnderAttack",
								"RevangeEnemyIsObserve",
								"RequestStorageNoWarehouse",
								"RequestStorageWarehouseLastLevel",
								"ItemBought",
								"StructureBought",
								"WarehouseFull"};
		public UILabel message;
		/// <summary>
		/// Labels on screen now. Its Count sets the vertical slot for the next label.
		/// </summary>
		List<UILabel> m_labelList = new List<UILabel>();
		public void ShowString(StringsType type)
		{
			AudioManager.Instance.Play(AudioManager.Instance.InfoMessageSound);
			UILabel obj = Instantiate(message) as UILabel;
			obj.transform.parent = melritec.unity.pirates.ui.island.IslandUIManager.Instance.cam.transform;
			obj.transform.localScale = Vector3.one;
			obj.text = LocalizationManager.GetText(m_string[(int)type]);
			// Stacks upward by label height. With two labels shown and a height of 30, the new one
			// goes to y = 160 + 2*30 = 220. Labels already shown keep their positions.
			obj.transform.localPosition = new Vector3(0,160 + m_labelList.Count * obj.localSize.y ,200);
            m_labelList.Add(obj);
            StartCoroutine(clearLabel(obj));
		}

        private IEnumerator clearLabel(UILabel ob)
		{
			yield return new WaitForSeconds(5);
            m_labelList.Remove(ob);
			Destroy(ob.gameObject);
		}
	}
}
