/*
 * Tracks whether a press fell through the UI to the game. The first press sets IsGameInput, and
 * the flag clears in LateUpdate of the frame where the last press is released.
 */
using IXBERO.Core;
using UnityEngine;

public sealed class InputManager : SingletonMonobehaviour<InputManager>
{
	public bool IsGameInput { get; private set; }
	bool waitTillEndOfFrame = false;
	int downCount;

	// Use this for initialization
	void Start ()
	{
		UICamera.fallThrough = gameObject;
	}

	// Update is called once per frame
	void Update ()
	{
	}

	void LateUpdate()
	{
		if (waitTillEndOfFrame)
		{
			IsGameInput = waitTillEndOfFrame = false;
		}
	}

	void OnPress(bool isDown)
	{
		if (isDown)
		{
			downCount++;
			if (downCount == 1)
			{
				IsGameInput = true;
			}
		}
		else
		{
			downCount--;
			if (downCount <= 0)
			{
				// Clamped at zero so a stray release cannot drive the count negative.
				downCount = 0;
				waitTillEndOfFrame = true;
			}
		}
	}
}
