/*
 * On impact, shows and plays the splash particles, detaches the splash and starts its timed
 * self-destruction, then destroys the missile and sends bulletDamage up the hit object's
 * hierarchy.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class COLLISIONDETECT : MonoBehaviour {

	public GameObject Missile;

	public int bulletDamage;

	public ParticleSystem hitsplash;

	public GameObject splash;

    

    void OnCollisionEnter(Collision thecollision){

        splash.SetActive (true);
		ParticleSystem boom = splash.GetComponent<ParticleSystem>();

        boom.Play();


		// Unparenting first keeps the splash alive after Destroy(Missile) if it was a child.
		splash.transform.parent = null;

		splash.GetComponent<DESTROYObject>().enabled = true;

        Destroy (Missile);

		thecollision.collider.SendMessageUpwards("Applydamage", bulletDamage, SendMessageOptions.DontRequireReceiver);

    }


}
