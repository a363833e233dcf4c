using UnityEngine;

/// <summary>
/// Switches steam particles on and off and fades the sound with iTween. Volume goes up to 1 over
/// one second, and down to 0 over two seconds before the source stops.
/// </summary>
public class TeaPot : MonoBehaviour {
    public ParticleSystem particles;
    public AudioSource audioS;
    
	// Use this for initialization
	void Start () {
        // Starts silent, so the first fade-in begins from zero.
        audioS.volume = 0;
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void StartSteam()
    {
        var emission = particles.emission;
        emission.enabled = true;
        audioS.Play();
        iTween.AudioTo(gameObject, iTween.Hash("audiosource", audioS, "volume", 1f, "time", 1));

    }

    public void StopSteam()
    {
        var emission = particles.emission;
        emission.enabled = false;
        // Cancels a fade-in that is still running so it cannot fight the fade-out.
        iTween.Stop(gameObject,"AudioTo");
        iTween.AudioTo(gameObject, iTween.Hash("audiosource", audioS, "volume", 0f, "time", 2, "oncomplete", "StopSound", "delay", 0.1f));

    }
    void StopSound()
    {
        audioS.Stop();
    }
}
