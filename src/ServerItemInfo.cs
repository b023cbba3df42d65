using UnityEngine;

/// <summary>
/// Kept on each lobby list item so a click knows which room it joins.
/// </summary>
public class ServerItemInfo : MonoBehaviour
{
	public RoomInfo room;
}
