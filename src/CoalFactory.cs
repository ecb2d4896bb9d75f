/*
 * Tracks one side's coal stock, which grows at a per-second rate and is capped at a maximum. Its
 * handlers on the messenger add coal for a matching side, start the timing at game start, and
 * unsubscribe at game end. UpdateValues is meant to be called repeatedly, and it adds rate times
 * the time elapsed since the last call. The "Coal_Factory_Updated" broadcast fires only when the
 * whole-number part of the stock changes.
 */
using UnityEngine;

public class CoalFactory : ICoalFactory{
	private float timeOfTheLastUpdate;

	private float _coal;

	private float tempCoal;
	private int side;

	public bool isActiv = true;

	public CoalFactory(int coal, float coalPerSecond, int maxCoal, int side)
	{
		Messenger<int, float>.AddListener("AddCoal", AddCoal);
		Messenger.AddListener ("Game_Start", OnGameStart);
		Messenger<int>.AddListener ("Game_End", OnGameEnd);

		this.side = side;
		// MaxCoal is assigned before Coal, so the starting amount is clamped against the real cap
		// and not against zero.
		this.MaxCoal = maxCoal;
		this.Coal = coal;
		this.CoalPerSecond = coalPerSecond;
	}

	void AddCoal(int arg1, float arg2) {
		// Calls meant for the other side are ignored.
		if (arg1 != side)
			return;
		Coal += arg2;
	}

	void OnGameStart(){
		timeOfTheLastUpdate = Time.time;
		// Resets the timing base so that the first UpdateValues does not count the time before the
		// match started.
		Messenger<int, float>.Broadcast ("Coal_Factory_Updated" ,side, Coal, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	~CoalFactory(){
		Messenger.RemoveListener ("Game_Start", OnGameStart);
		Messenger<int, float>.RemoveListener("AddCoal", AddCoal);
	}

	public float Coal
	{
		get{return _coal;}
		private set{
			// The comparison uses the unclamped value. For example, with a stock of 3.7, setting
			// it to 4.1 broadcasts (3 to 4), but setting it to 3.9 stays silent.
			if (Mathf.Floor (_coal) != Mathf.Floor (value)) {
				_coal = value;
				if(_coal > MaxCoal)
					_coal = MaxCoal;
				// Negative stock is stored but not announced.
				if(Coal>=0)
				Messenger<int, float>.Broadcast ("Coal_Factory_Updated" ,side, Coal, MessengerMode.DONT_REQUIRE_LISTENER);
			} else {
				_coal = value;
				if(_coal > MaxCoal)
					_coal = MaxCoal;
			}

		}
	}
	public float CoalPerSecond {get; private set;} 

	public int MaxCoal{get; private set;}

	public void UpdateValues()
	{
		// For example, with 2 per second and 1.5 s elapsed, 3 coal is added.
		Coal += CoalPerSecond * (Time.time - timeOfTheLastUpdate);
		timeOfTheLastUpdate = Time.time;
	}

	void OnGameEnd(int value){
		// The messenger holds this factory, so the finalizer cannot release it: the game's end does.
		Messenger.RemoveListener ("Game_Start", OnGameStart);
		Messenger<int, float>.RemoveListener("AddCoal", AddCoal);
		Messenger<int>.RemoveListener ("Game_End", OnGameEnd);
	}
	void OnGameResult(GameResultEnum gre)
	{
	}


}
