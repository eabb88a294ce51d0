/*
 * Plays an array of sprites on the sibling SpriteRenderer at fps frames per second. At the end it
 * loops back to loopBegin, or stops when loopBegin is negative.
 */
using UnityEngine;
using FullInspector;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteAnimation : PSMonoBehaviour
{
	public int fps = 12;
	public int loopBegin = 0;

	float timer = 0f;
	
	public bool isPlaying { get; private set; }

	float frameTime
	{
		get
		{
			// An fps of 0 gives infinity, so frames never advance.
			return 1f / fps;
		}
	}
	
	public int currentFrame { get; private set; }
	
	public Sprite[] frames;
	
	SpriteRenderer renderer;

	public int length { get { return frames.Length; } }

	[InspectorButton]
	public void Play()
	{
		timer = 0f;
		isPlaying = true;
		SetFrame(0);
	}

	public void SelectFrame(int frame)
	{
		if(frame < 0 || frame >= frames.Length)
		{
			Debug.LogError("Frame index out of range!");
			return;
		}

		SetFrame(frame);
		isPlaying = false;
	}

	void Update()
	{
		if(isPlaying)
		{
			timer += Time.deltaTime;
			// Advances at most one frame per Update; at 12 fps frameTime is about 0.083 s, and the
			// leftover time carries over through the subtraction.
			if(timer > frameTime)
			{
				GetNextFrame();
				timer -= frameTime;
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();

		renderer = GetComponent<SpriteRenderer>();
	}

	void GetNextFrame()
	{
		// The index is incremented before the check, so when loopBegin is negative currentFrame is
		// left at frames.Length after playback stops.
		if(++currentFrame < frames.Length)
		{
			SetFrame(currentFrame);
		}
		else
		{
			if(loopBegin >= 0)
			{
				// loopBegin must be below frames.Length, or indexing frames throws.
				SetFrame(loopBegin);
			}
			else
				isPlaying = false;
		}
	}

	void SetFrame(int frame)
	{
		currentFrame = frame;
		renderer.sprite = frames[frame];
	}

	public void Stop()
	{
		isPlaying = false;
	}
}
