/// <summary>
/// One leaderboard row: the player's name, rating, place in the list and Facebook id.
/// </summary>
public class UserItem
{
	public string Name;
	public int Rank;
	public int Order;
	public string UserId;
}
