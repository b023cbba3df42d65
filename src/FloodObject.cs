/*
 * A grid cell with a color index and position that switches its Animator "Flood" flag on,
 * optionally delayed, and off again.
 */
using UnityEngine;

public class FloodObject : MonoBehaviour {
    public int Color { get; set; }
    public int GridPosX { get; set; }
    public int GridPosY { get; set; }
	public void StartFloodAnimation()
	{
		GetComponent<Animator>().SetBool("Flood", true);
	}
	public void StartDelayedAnimation(float time)
	{
		Debug.Log (time);
		// Invoke finds the method by name, so renaming it breaks this call.
		Invoke ("StartFloodAnimation",time);
	}
	public void OnFloodAnimationEnd()
	{
		GetComponent<Animator>().SetBool("Flood", false);
	}
}
