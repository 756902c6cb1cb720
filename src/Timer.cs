/*
 * Counts down a set number of seconds on a coroutine hosted by the active level. It reports
 * elapsed time each frame and raises OnTimerFinish at the end unless Stop was called.
 */
using System;
using System.Collections;
using UnityEngine;

public class Timer {
	public float TimeInSeconds;
	private float startTime;
	private IEnumerator timerRoutine;
	private bool stop;

	public event Action OnTimerFinish;
	public event Action<float> ElapsedTime;

	public Timer() {
		// The enumerator is created once here, so every Start resumes this same routine.
		timerRoutine = runTimer();
	}

	public void Start() {
		startTime = Time.time;
		stop = false;
		Singleton<GameManager>.Instance.LevelManger.ActiveLevel.StartCoroutine(timerRoutine);
	}

	public void Stop() {
		Singleton<GameManager>.Instance.LevelManger.ActiveLevel.StopCoroutine(timerRoutine);
		stop = true;
	}

	private IEnumerator runTimer() {
		// For example, with TimeInSeconds 0.5 started at t=10, ElapsedTime fires each frame until
		// t reaches 10.5, then OnTimerFinish fires; a Stop before then suppresses it.
		while (Time.time < startTime + TimeInSeconds && !stop) {
			ElapsedTime?.Invoke(Time.time - startTime);
			yield return null;
		}

		if (!stop) {
			OnTimerFinish?.Invoke();
		}
	}
}
