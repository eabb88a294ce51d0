/*
 * Adapts rendering quality to the measured frame rate. Every updateInterval seconds, the average
 * of per-frame FPS samples is compared with two thresholds. Below 25 the manager steps down one
 * level and records the level it left as firstBadLevel, which it will not reach again. Above 35 it
 * steps up one level. Subclasses fill the levels list and apply a level; the base class sets the
 * main camera's rendering path.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class QualityManagerBase<T> : PSMonoBehaviour where T : QualityManagerBase<T>.QualityLevelBase {
	private float timeleft;    // Left time for current interval
	 
	private float currentFps;

	public class QualityLevelBase {
		public RenderingPath renderingPath;
	}

	private List<T> levels = new List<T>();
	private int currentLevel = 1;
	private int firstBadLevel = 999;
	public float updateInterval = 2.0F;
	private float accum = 0;
	private int frames = 0;

	protected abstract void InitializeLevels(List<T> levels);

	protected abstract void SetLevel(T level);
	 
	void Start()
	{
	    timeleft = updateInterval;
	    InitializeLevels(levels);
	    // The int overload is chosen here, so the start level goes through the same capping and
	    // clamping as later changes.
	    SetLevel(currentLevel);
	}
	 
	void Update()
	{
	    timeleft -= Time.deltaTime;
	    // Each frame adds an instantaneous FPS value scaled by timeScale, for example 1/0.016 ≈
	    // 62.5 at normal speed. The interval's result is the mean of these samples.
	    accum += Time.timeScale/Time.deltaTime;
	    ++frames;
	 
	    if(timeleft <= 0.0)
	    {
	        currentFps = accum/frames;
	        FPSUpdate();
	        timeleft = updateInterval;
	        accum = 0.0f;
	        frames = 0;
	    }
	}

	void FPSUpdate() {
		if (currentFps < 25f) {
	    	firstBadLevel = currentLevel;
	    	SetLevel(currentLevel-1);
	    }
	    if (currentFps > 35f) {
	    	SetLevel(currentLevel+1);
	    }
	}

	private void SetLevel(int levelId) {
		// Levels are capped one below firstBadLevel, then clamped to the list. With firstBadLevel
		// 3, a request for level 4 becomes 2.
		if (!(levelId < firstBadLevel))
			levelId = firstBadLevel - 1;
    	levelId = Mathf.Clamp(levelId, 0, levels.Count-1);
    	currentLevel = levelId;
    	T level = levels[levelId];
    	Camera.main.renderingPath = level.renderingPath;
    	SetLevel(level);
	}

	void OnGUI (){
	    GUI.Label(new Rect(0, Screen.height-50, 150, 50), "FPS: " + currentFps + "\nCurrent level: " + currentLevel + "\nFirst bad level: " + firstBadLevel);
	}
}
