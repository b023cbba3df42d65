using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the player's flooded region: the board cells that BoardController last grew it into.
/// </summary>
public class PlayerController : MonoBehaviour {

	private List<GameObject> children = new List<GameObject>();

	public List<GameObject> GetChildren(){
		return children;
	}

	public void SetChildren(List<GameObject> newChildren){
		children = newChildren;
	}
}
