using UnityEngine;

namespace StageGadget {
	public enum DropItemType {
		Cheese,
		Heart,
		Skill,
	}

	/// <summary>
	/// An item box on a map chip (MapChip.SpawnItemBox); it keeps the type of what it holds.
	/// </summary>
	public class ItemBox : MonoBehaviour {
		public DropItemType type;
	}
}
