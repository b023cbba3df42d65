using UnityEngine;

public class QuickPlayNetworkManager : NetworkManager
{
    public bool isSearchingGame;
    public void QuickPlay() { }
}
