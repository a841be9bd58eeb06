using UnityEngine;

public class ItemDefinition : MonoBehaviour 
{
	public enum ItemType
	{
		/// <summary>
		/// SCATTER is pinned to 0; the other values follow in declaration order, so inserting a
		/// member renumbers everything after it.
		/// </summary>
		SCATTER = 0,
		CHEST,
		WILD,
		BAR1,
		BAR2,
		BAR3,
		CHERRY,
		LEMON,
		PLUM,
		PINEAPPLE,
		MELON,
		/// <summary>
		/// Marks whether a symbol is wild or regular rather than naming a real symbol.
		/// </summary>
		UNDEFINED,	//kako flag dali e wild ili regularen simbol
		ANY_BAR_TYPE
	}
	
	/// <summary>
	/// Relative spin weight used when picking a spin result.
	/// </summary>
	public float probability = 100f;   //za spin result!

	public ItemType type;
	
}
