/*
 * Pooled projectile visual that toggles its model, trail and looping sound. Activation cancels any
 * pending hide and starts the visuals and sound. Deactivation stops trail emission and the sound,
 * then hides the object after Delay seconds so existing particles can fade.
 */
using System.Collections;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public GameObject Model;
    public ParticleSystem Trail;
    public float Delay;
    public string Sound;
    public float Volume;

    public void Activate(bool isActive)
    {
        if (isActive)
        {
            // Stops a pending WaitForParticles so a reused projectile is not hidden mid-flight.
            StopAllCoroutines();
            if (Model != null)
                Model.SetActive(true);
            if (Trail != null)
                Trail.Play(true);
            
            gameObject.SetActive(true);

            if(!string.IsNullOrEmpty(Sound))
            {
                Messenger<string,float,bool>.Broadcast("PlayLoopSound", Sound, Volume, true, MessengerMode.DONT_REQUIRE_LISTENER);
            }
        }
        else
        {
          
            if (Model != null)
                Model.SetActive(true);
            // StopEmitting leaves live particles to finish instead of clearing them at once.
            if (Trail != null)
                Trail.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            StartCoroutine(WaitForParticles());

            if (!string.IsNullOrEmpty(Sound))
            {
                Messenger<string, float, bool>.Broadcast("PlayLoopSound", Sound, Volume, false, MessengerMode.DONT_REQUIRE_LISTENER);
            }
        }
    }

    private IEnumerator WaitForParticles()
    {
        // Delay should cover the trail's particle lifetime, or particles vanish abruptly when the
        // object is hidden.
        yield return new WaitForSeconds(Delay);
        gameObject.SetActive(false);
    }

}
