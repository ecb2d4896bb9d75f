using UnityEngine;

public class TachyonGun : MonoBehaviour {

	public GameObject energybolt; //eject sabot

	public GameObject ejectslotposition; //sabot eject position

	public GameObject ejectslotposition2; //sabot eject position2

	private float NextFireAtTimer;  //how frequently a weapon can fire

	public float FireRate;


	public GameObject muzzleflash;

	public GameObject muzzleflash2;

	private int barrelswitcher; //weapons switcher

	public int gunfire;

	public GameObject pulsegun;

	public AudioSource hitsound;


	void Start () 
	
	{

		gunfire = 0;

	}



	void Update () 
	
	{

		
		if (Input.GetKeyDown("space"))
		
		{
			
			gunfire = 1;
			
		}
		

		if (Input.GetKeyUp("space"))
		
		{
			
			gunfire = 0;
			
		}




		// Flashes are cleared every frame, so a flash shows only on the frame a shot is fired.
		muzzleflash.SetActive(false);
		muzzleflash2.SetActive(false);

		NextFireAtTimer = NextFireAtTimer - 1 * Time.deltaTime; //countdown to weapon fire

		
		if (NextFireAtTimer <= 0)
		
		{
			
			NextFireAtTimer = 0; //stops it going below 0
			
		}




		if(NextFireAtTimer <= 0 && gunfire == 1) //if fire rate is done and i hit fire

		{

		
			// Toggles before firing, so the first shot leaves from ejectslotposition2, then
			// barrels alternate.
			if(barrelswitcher == 0)

			{
				
				barrelswitcher = 1;
				
			}

			else if(barrelswitcher == 1)
				
			{
				
				barrelswitcher = 0;
				
			}




			// Timer is 0 here, so the next shot waits FireRate seconds; 0.2 gives about five shots
			// per second.
			NextFireAtTimer = NextFireAtTimer + FireRate;

			if (barrelswitcher == 0)
			
			{

			GameObject bullet = Instantiate(energybolt, ejectslotposition.transform.position, ejectslotposition.transform.rotation) as GameObject;
			muzzleflash.SetActive(true);
			
			}
			
			if (barrelswitcher == 1)
			
			{
				
				GameObject bullet = Instantiate(energybolt, ejectslotposition2.transform.position, ejectslotposition2.transform.rotation) as GameObject;
				muzzleflash2.SetActive(true);

			}

			hitsound.Play();

		}

	}
}
