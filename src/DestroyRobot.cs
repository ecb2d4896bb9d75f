/*
 * Tracks a robot's hit points and, once damage brings them to zero, turns the robot into a falling
 * ragdoll with explosion, smoke and sound. Start gathers every Rigidbody under therobot and makes
 * them kinematic triggers; playerdeath reverses that so physics takes over.
 */
using UnityEngine;

public class DestroyRobot : MonoBehaviour {

	public int MaxPlayerhitpoints;

	public int CurrentPlayerhitpoints;

	public Component[] bodyparts;

	public GameObject therobot;

	public GameObject animator;

	public CharacterController charcont;

	public GameObject explosion;

	public GameObject smokecolumn;

	public AudioSource explode;

	private int once;

	void Start () 
	
	{

		CurrentPlayerhitpoints = MaxPlayerhitpoints;

		bodyparts = therobot.GetComponentsInChildren(typeof(Rigidbody));

		for (int i = 0; i < bodyparts.Length; i++)
		
		{
			
			bodyparts[i].gameObject.GetComponent<Rigidbody>().isKinematic = true;

			bodyparts[i].gameObject.GetComponent<Collider>().isTrigger = true;

		}

	}

	public void Applydamage(int Damage)
	
	{


		CurrentPlayerhitpoints = CurrentPlayerhitpoints - Damage;


		if (CurrentPlayerhitpoints <= 0)
		{
			
			CurrentPlayerhitpoints = 0; //stops it going below 0

			playerdeath();

		}

	}


	public void playerdeath()
	
	{

		charcont.enabled = false;

		explosion.SetActive(true);

		smokecolumn.SetActive (true);

		animator.GetComponent<Animator>().enabled = false; //stop character animator

		// Because Applydamage calls playerdeath on every hit at zero, once lets the sound play
		// only the first time while the other steps simply repeat.
		if (once == 0)
		
		{

			explode.Play();

			once = 1;

		}


		for (int i = 0; i < bodyparts.Length; i++)
		
		{
			
			bodyparts[i].gameObject.GetComponent<Rigidbody>().isKinematic = false;

			bodyparts[i].gameObject.GetComponent<Rigidbody>().useGravity = true;

			bodyparts[i].gameObject.GetComponent<Collider>().isTrigger = false;

		}

	}
}
