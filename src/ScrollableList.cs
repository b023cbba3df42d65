/*
 * Fills a scroll view container with rows built from prefabs, one kind for leaderboard entries and
 * one for lobby rooms. Both fill methods resize the container to fit every item, then place each
 * spawned item in a grid of columnCount columns, scaling items to the column width while keeping
 * the prefab's aspect ratio. Leaderboard rows show name, rank and order and load a profile
 * picture; lobby rows pick a locked or unlocked prefab from the room's password and join the room
 * when clicked.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ScrollableList : MonoBehaviour
{
	public GameObject itemPrefab;
	public GameObject LeaderBoardItem;
	public GameObject ServerItemLocked;
	public GameObject ServerItemUnlocked;
	public Sprite CurrentUserMask;
	public Sprite DefaultMask;
	/// <summary>
	/// Overwritten by each fill call with the number of items received.
	/// </summary>
	public int itemCount = 10;
	public int columnCount = 1;

	public void FillTheLeaderboardScrollView(List<UserItem> rankings)
	{
		if (rankings == null)
			return;

		itemCount = rankings.Count;

		if (itemCount == 0)
			return;

		RectTransform rowRectTransform = LeaderBoardItem.GetComponent<RectTransform>();
		RectTransform containerRectTransform = gameObject.GetComponent<RectTransform>();

		//calculate the width and height of each child item.
		float width = containerRectTransform.rect.width / columnCount;
		// Column width divided by prefab width; multiplying the prefab height by it keeps the
		// aspect ratio, so a 400x80 prefab in a 200-wide column gets height 40.
		var ratio = width / rowRectTransform.rect.width;
		var height = rowRectTransform.rect.height * ratio;
		// Integer division plus the remainder check rounds up, so 7 items in 2 columns give 3
		// rows.
		int rowCount = itemCount / columnCount;
		
		if (itemCount % columnCount > 0)
			rowCount++;
		
		//adjust the height of the container so that it will just barely fit all its children
		float scrollHeight = height * rowCount;
		// The container is stretched equally above and below its centre to a total of
		// scrollHeight.
		containerRectTransform.offsetMin = new Vector2(containerRectTransform.offsetMin.x, -scrollHeight / 2);
		containerRectTransform.offsetMax = new Vector2(containerRectTransform.offsetMax.x, scrollHeight / 2);
		
		int j = 0;
		for (int i = 0; i < itemCount; i++)
		{
			// j is the 1-based row number, bumped at the first item of each row, so item 0 lands
			// in row 1.
			if (i % columnCount == 0)
				j++;

			var rank = rankings[i];

			//create a new item, name it, and set the parent
			GameObject newItem = Instantiate(LeaderBoardItem, new Vector3(0, 0, 0) , Quaternion.identity) as GameObject;
			newItem.transform.Find("Name").gameObject.GetComponent<Text>().text = rank.Name;
			newItem.transform.Find("Rating").gameObject.GetComponent<Text>().text = rank.Rank.ToString();
			newItem.transform.Find("Order").gameObject.GetComponent<Text>().text = string.Empty + rank.Order + ".";

			// The signed-in user's own row gets a distinct avatar mask.
			if (rank.UserId == AppData.MyFBId)
			{
				newItem.transform.Find("AvatarMask").gameObject.GetComponent<Image>().sprite = CurrentUserMask;
			}

			// The picture loads in a coroutine on this component, so it may appear after the row
			// is already placed.
			StartCoroutine(AppData.LoadImage(newItem.transform.Find("Image").gameObject.GetComponent<RawImage>(), AppData.GenerateFBImageUrl(rank.UserId)));

			newItem.transform.SetParent(gameObject.transform);
			
			//adjust the position and size of the new item
			RectTransform rectTransform = newItem.GetComponent<RectTransform>();
			float x = -containerRectTransform.rect.width / 2 + width * (i % columnCount);
			// Bottom edge of row j, measured down from the container's top; the top edge is then
			// that value plus height, so row 1 fills the top band.
			float y = containerRectTransform.rect.height / 2 - height * j;
			rectTransform.offsetMin = new Vector2(x, y);
			x = rectTransform.offsetMin.x + width;
			y = rectTransform.offsetMin.y + height;
			rectTransform.offsetMax = new Vector2(x, y);
			newItem.transform.localScale = new Vector3(1, 1, 1);
		}
	}

	public void FillTheLobbyScrollView(RoomInfo[] roomList)
	{
		// Unlike the leaderboard, an empty array gets no early return; the container is simply
		// resized to zero height.
		if (roomList == null)
			return;

		LobbyController lobbycontroller = Camera.main.GetComponent<LobbyController>();
		
		itemCount = roomList.Length;
		
		RectTransform rowRectTransform = ServerItemLocked.GetComponent<RectTransform>();
		RectTransform containerRectTransform = gameObject.GetComponent<RectTransform>();
		
		//calculate the width and height of each child item.
		float width = containerRectTransform.rect.width / columnCount;
		var ratio = width / rowRectTransform.rect.width;
		var height = rowRectTransform.rect.height * ratio;
		int rowCount = itemCount / columnCount;
		
		if (itemCount % columnCount > 0)
			rowCount++;
		
		//adjust the height of the container so that it will just barely fit all its children
		float scrollHeight = height * rowCount;
		containerRectTransform.offsetMin = new Vector2(containerRectTransform.offsetMin.x, -scrollHeight / 2);
		containerRectTransform.offsetMax = new Vector2(containerRectTransform.offsetMax.x, scrollHeight / 2);
		
		int j = 0;
		for (int i = 0; i < itemCount; i++)
		{
			if (i % columnCount == 0)
				j++;

			RoomInfo r = roomList[i];
			Debug.Log(r.customProperties);
			var serverName = r.customProperties["ServerName"].ToString();
			var password = r.customProperties["Password"].ToString();
			
			GameObject serverItem;
			// Any non-empty Password property marks the room as locked.
			if (password.Length > 0)
			{
				serverItem = Instantiate(ServerItemLocked) as GameObject;
			}
			else
			{
				serverItem = Instantiate(ServerItemUnlocked) as GameObject;
			}

			Debug.Log("Avoeeeee");
			serverItem.transform.Find("ServerName").GetComponent<Text>().text = serverName;
			
			// The RoomInfo travels with the row object that is passed to JoinServer.
			serverItem.GetComponent<ServerItemInfo>().room = r;
			// serverItem is declared inside the loop, so each listener captures its own row and
			// passes that row to JoinServer.
			serverItem.GetComponent<Button>().onClick.AddListener(() => { lobbycontroller.JoinServer(serverItem); });
			
			serverItem.transform.SetParent(gameObject.transform);
			
			//adjust the position and size of the new item
			RectTransform rectTransform = serverItem.GetComponent<RectTransform>();
			float x = -containerRectTransform.rect.width / 2 + width * (i % columnCount);
			float y = containerRectTransform.rect.height / 2 - height * j;
			rectTransform.offsetMin = new Vector2(x, y);
			x = rectTransform.offsetMin.x + width;
			y = rectTransform.offsetMin.y + height;
			rectTransform.offsetMax = new Vector2(x, y);
			serverItem.transform.localScale = new Vector3(1, 1, 1);
		}
	}
}
