/*
 * Extension methods that forward to Runtime. Timeout runs its callback after the given seconds on
 * the caller's own coroutines, so it stops if that object is deactivated or destroyed.
 */
using System;
using System.Collections;
using UnityEngine;

public static class RuntimeUtils {
	public static void EnqueueJob(this MonoBehaviour mono, IEnumerator job) {
		Runtime.instance.EnqueueJob(mono, job);
	}
	
	public static void Wait(this object obj, Action completed) {
		Runtime.instance.Wait(obj, completed);
	}
	
	public static void Timeout(this MonoBehaviour mono, float time, Action completed) {
		mono.StartCoroutine(timeout(time, completed));
	}
	
	private static IEnumerator timeout(float time, Action completed) {
		yield return new WaitForSeconds(time);
		completed();
	}
}
