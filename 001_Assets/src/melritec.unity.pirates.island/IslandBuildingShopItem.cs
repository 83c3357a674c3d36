/*
 * Shows one building in the island shop and turns a click into a purchase. Start fills the labels
 * from localization, and OnBuildingBuy runs the port, guild, bought and gold checks before
 * IslandManager adds the building and the shop closes. On enable, LoadIcon waits before
 * Create3DIcon copies the prefab's first child under icon3dHelper. CorrectRenderCue then lifts
 * that copy's materials above the background sprite.
 */
namespace melritec.unity.pirates.island {
	using melritec.unity.pirates.windows;
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine.Assertions;

	public class IslandBuildingShopItem : IslandShopItem {
		[Space(10)]
		public UILabel Name;
		public UILabel BuildingTime;
		public UILabel CostLabel;
		public UILabel CountLabel;
		public UILabel InfoShort;
		public UILabel CountAvailable;
		public UISprite MoneyTypeIcon;
		public UISprite ItemIcon;

		public StructureTypes StructureType;
		public ResourceTypes ResourceType;

		public UIButtonClick InfoButton;

		public Transform icon3dHelper;

		public bool loadLatestGrade;

		/// <summary>
		/// Copies of the icon's materials made by CorrectRenderCue; it starts empty so OnDestroy
		/// can loop even when no icon was built.
		/// </summary>
		private Material[] m_TempMaterials = new Material[0];

		private IslandShopManager.TabTypes ToBuyType;
		private StructureClass m_StructureClass;

		public StructureClass StructureClass {
			set { m_StructureClass = value; }
		}

		public bool PortRequired {
			get{ return m_Port;}
			set{ m_Port = value;}
		}

		public bool GuildRequired {
			get { return m_Shipyard; }
			set { m_Shipyard = value; }
		}

		public int BuildCost {
			set { m_BuildCost = value; }
		}

		public int AvailableStructureCount {
			get { return m_AvailableStructureCount; }
			set { m_AvailableStructureCount = value; }
		}

		public bool Click {
			get { return m_click; }
			set { m_click = value;} 
		}

		private int m_AvailableStructureCount;
		private int m_BuildCost;
		private bool m_click;
		private bool m_Port;
		private bool m_Shipyard;

		protected override void Start() {
			base.Start();

			if(InfoButton != null) {
				InfoButton.AddCallback(InfoButtonHandler);
			}

			//	description
			if((InfoShort != null) && (transform.parent.parent.name == "Decoration Content")) {
				InfoShort.text = string.Format(LocalizationManager.GetText(m_StructureClass.ToString() + StructureType + "D"));
			} else if(InfoShort != null) {
				InfoShort.text = string.Format(LocalizationManager.GetText(StructureType + "_InfoShortTitle"));
			} else {
				Debug.LogError("ERROR. No localization text");
			}

			if(CountAvailable != null) {
				CountAvailable.text = LocalizationManager.GetText("CountAvailableTitle");
			} else {
				Debug.LogError("ERROR. CountAvailable == null ");
			}
		}

		private bool m_ItemIsDisabled;

		/// <summary>
		/// Marks the item as bought; after this, OnBuildingBuy only shows the StructureBought
		/// message.
		/// </summary>
		public void DisableItem() {
			SetItemAsBought();
			m_ItemIsDisabled = true;
		}

		/// <summary>
		/// Checks run in order, and the first one that fails shows its message and stops: port,
		/// then guild, then already bought. Only gold purchases check warehouse gold against
		/// m_BuildCost; any other resource type goes straight to AddBuilding. The type argument,
		/// not the StructureType field, is what gets built.
		/// </summary>
		public void OnBuildingBuy(StructureTypes type, ResourceTypes resourceType){
			if(PortRequired) {
				IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.UpgradePort);
				return;
			}if(GuildRequired) {
				IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.UpgradeGuild);
				return;
			}
			if(m_ItemIsDisabled) {
				IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.StructureBought);
				return;
			}
			if(resourceType == ResourceTypes.Gold && !IslandManager.Instance.CheckWarehouseStateGold(m_BuildCost, ResourceTypes.Gold)) {
					return;
			}
			IslandManager.Instance.AddBuilding(type, resourceType);
			IslandShopManager.Instance.CloseWindow();
		}

		private void InfoButtonHandler(object sender) {
			IslandWindowsManager.Instance.ShowInfoWindowWithClose(LocalizationManager.GetText(m_StructureClass + "InfoTitle"), 
				LocalizationManager.GetText(m_StructureClass.ToString() + StructureType + "D"), delegate(object a) {
				IslandWindowsManager.Instance.HideWindowOnTop();	
			});
		}

		private int loadID;
		private bool loaded = false;

		/// <summary>
		/// Staggers icon creation by sibling index: the item at index 3 yields three frames before
		/// building, so sibling items create their icons in different frames. It skips when there
		/// is no helper or the icon was already made.
		/// </summary>
		private IEnumerator LoadIcon() {
			if(icon3dHelper == null || loaded) {
				yield break;
			}
			loadID = transform.GetSiblingIndex();
			while(loadID > 0) {
				loadID--;
				yield return null;
			}
			Create3DIcon();
			loaded = true;
		}

		private void Create3DIcon() {
			int lvl = 0;
			// With loadLatestGrade the last level is used, so a level count of 4 gives index 3;
			// otherwise level 0 is used.
			if(loadLatestGrade) {
				lvl = PrefabsLibrary.Instance.BuildingsPrefabs[(int)StructureType].BuildingsLevels.Count - 1;
			}
			GameObject prefab = PrefabsLibrary.Instance.BuildingsPrefabs[(int)StructureType].BuildingsLevels[lvl].gameObject;
			var prefabChild = prefab.transform.GetChild(0);
			var rotation = prefabChild.localRotation;
			GameObject instanceIcon3D = Instantiate(prefabChild.gameObject);
			// Colliders are removed from the copy, and every object carrying a NavMeshObstacle is
			// destroyed along with it.
			Collider[] colliders = instanceIcon3D.GetComponentsInChildren<Collider>();
			foreach(Collider c in colliders) {
				Destroy(c);
			}
			var obstacles = instanceIcon3D.GetComponentsInChildren<UnityEngine.AI.NavMeshObstacle>();
			foreach(var o in obstacles) {
				Destroy(o.gameObject);
			}
			instanceIcon3D.transform.parent = icon3dHelper;
			instanceIcon3D.transform.localPosition = Vector3.zero;
			instanceIcon3D.transform.localRotation = rotation;
			instanceIcon3D.transform.localScale = Vector3.one;
			StartCoroutine(CorrectRenderCue(instanceIcon3D));
			// Runs over the whole shop item, not just the copy, setting layer 12 and switching off
			// every particle system beneath it.
			Transform[] transforms = GetComponentsInChildren<Transform>();
			foreach(Transform tr in transforms) {
				tr.gameObject.layer = 12;
			}
			ParticleSystem[] psarr = GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem ps in psarr) {
				ps.gameObject.SetActive(false);
			}
		}

		private IEnumerator CorrectRenderCue(GameObject icon3D) {
			// The background's draw call is only set once the UI has drawn it, so the coroutine
			// waits frame by frame until it exists.
			UIWidget bg = transform.Find("BG").GetComponent<UISprite>();
			while(bg.drawCall == null) {
				yield return null;
			}
			int bgRenderQueue = bg.drawCall.renderQueue;

			Renderer[] renderers = icon3D.GetComponentsInChildren<Renderer>();
			var mats = new List<Material>();
			foreach(Renderer r in renderers) {
				// Renderer.material gives a per-renderer copy, which is why each one is stored for
				// OnDestroy.
				var mat = r.material;
				string shaderName = mat.shader.name + " (Shop)";
				if(Shader.Find(shaderName) != null) {
					mat.shader = Shader.Find(shaderName);
				}
				// The net effect sets the queue to one above the background: with a background at
				// 3000 and a material at 2000, 2000 + (3000 - 2000 + 1) gives 3001.
				mat.renderQueue += bgRenderQueue - mat.renderQueue + 1;
				mats.Add(mat);
			}
			m_TempMaterials = mats.ToArray();
		}

		private void OnEnable() {
			StartCoroutine(LoadIcon());
		}

		private void OnDisable() {
			// When the icon was not marked loaded, the helper's first child is destroyed. Once the
			// icon is loaded, it is kept across disable and enable.
			if(!loaded && icon3dHelper != null && icon3dHelper.childCount > 0) {
				Destroy(icon3dHelper.GetChild(0).gameObject);
			}
		}

		private void OnDestroy() {
			foreach(Material m in m_TempMaterials) {
				if(m != null) {
					Destroy(m);
				}
			}
		}
	}
}
