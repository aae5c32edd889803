/*
 * Lists the nine monster types, valued 0 for Fire through 8 for Wild.
 */
namespace board.monster {
	public enum Types {
		Fire, Ice, Water, Art, Social, Thrill, Calm, Food, Wild
	}
}
