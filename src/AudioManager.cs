/*
 * Plays one-shot button and bubble click sounds through this object's AudioSource, but only while
 * AppData.SoundState equals SOUND_IS_ON; otherwise each call does nothing.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {

	public AudioClip buttonClick;
    public AudioClip bubbleClick;

	public void PlayButtonAudio(){
        if (AppData.SoundState == AppData.SOUND_IS_ON)
        {
            GetComponent<AudioSource>().PlayOneShot(buttonClick);
        }
	}
     public void PlayeBubbleAudio()
     {
         if (AppData.SoundState == AppData.SOUND_IS_ON)
         {
             GetComponent<AudioSource>().PlayOneShot(bubbleClick);
         }
     }
}
