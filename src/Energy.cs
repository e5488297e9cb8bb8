/*
 * Tracks an energy pool between 0 and 100 that Use spends and Update refills, so the owner must
 * call Update every frame. Each spend starts a delay that leads to Fill. Draining below 1 forces
 * the longer delay and then FillFromZero, and Use is refused until the pool is full again. The
 * changed flag is set on every spend or refill tick, and nothing in this class clears it.
 */
using UnityEngine;

[System.Serializable]
public class Energy
{
	public enum State { Idle, Delay, Fill, FillFromZero };
	public State state;
	
	public float replenishDelay;
	public float replenishLongDelay;
	public float replenishRate;
	public float energy { get; private set; }

	public float delayTimer;

    public bool changed = false;

	public Energy(float delay, float longDelay, float rate)
	{
		replenishDelay = delay;
		replenishLongDelay = longDelay;
		replenishRate = rate;
		energy = 100;
	}

	public bool CanUse()
	{
		return (state != State.FillFromZero);
	}

	public bool Use(float amount)
	{
		if (CanUse() && energy >= amount)
		{
			changed = true;
			energy -= amount;
			state = State.Delay;

			// Anything under 1 snaps to 0. For example, 100 minus 99.5 leaves 0.5, which becomes 0
			// and takes the long delay.
			if (energy < 1)
			{
				delayTimer = replenishLongDelay;
				energy = 0;
			}
			else
			{
				delayTimer = replenishDelay;
			}
			return true;
		}

		return false;
	}

	public void Update()
	{
		switch (state)
		{
			case State.Delay:
				delayTimer -= Time.deltaTime;
				if (delayTimer <= 0)
				{
					if (energy <= 0)
					{
						state = State.FillFromZero;
					}
					else
					{
						state = State.Fill;
					}
				}
				break;

			case State.Fill:
			case State.FillFromZero:
				changed = true;
				energy += replenishRate * Time.deltaTime;
				if (energy > 100)
				{
					energy = 100;
					state = State.Idle;
				}
				break;
		}
	}
}
