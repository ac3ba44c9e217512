/*
 * Item type group codes, and item types with one bit each.
 */
namespace RennoFen.GMTool.CommonUtil
{
	public enum enumItemTypeGroup : int
	{
		Equipemnt = 4,
		Consumable = 3,
		Etc = 2,
		Cash = 1
	}
	public enum enumItemType : int
	{
		/// <summary>
		/// Values run from 2 (1 &lt;&lt; 1) up to 2048 (1 &lt;&lt; 11).
		/// </summary>
		Equipemnt = 1 << 1,
		Consumable = 1 << 2,
		Etc = 1 << 3,
		Quest = 1 << 4,
		Cash = 1 << 5,
		Enchant = 1 << 6,
		Complex = 1 << 7,
		Cook = 1 << 8,
		Pet = 1 << 9,
		MyHome = 1 << 10,
		Event = 1 << 11

	}
}
