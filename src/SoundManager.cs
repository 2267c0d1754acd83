using UnityEngine;
using UnityEngine.SceneManagement; 
public class SoundManager : MonoBehaviour
{
    public AudioClip carSound;
    public AudioClip ccrashSound;
    AudioSource aud;
    // Start is called before the first frame update
    void Start()
    {
        aud = GetComponent<AudioSource>();
    }
 public void Sound(int i)
 {
      // The engine clip plays only when the source is silent, so it does not stack every frame.
      // The crash clip always plays.
      if(i==1 && !aud.isPlaying)
      aud.PlayOneShot(carSound);

 if(i==2)
      aud.PlayOneShot(ccrashSound);
 }
 public void StopSound()
 {
     aud.Stop();
 }

    // Update is called once per frame
    void Update()
    {
        
    }
}
