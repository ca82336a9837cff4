/*
 * Measures named intervals in real time. StartTest records the start and registers the timer by
 * name, numbering unnamed timers by a running count. FinishTest logs the elapsed milliseconds, and
 * its static form also removes the timer.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using P31;
using Object = UnityEngine.Object;

public class TestTimer
{
	static readonly Dictionary<string, TestTimer> _timers
		= new Dictionary<string, TestTimer>();
	static int _testsCount;

	float _startTestTime;
	string _testName;

	public static TestTimer StartTest(string name = null)
	{
		_testsCount++;
		var result = new TestTimer
		{
			_startTestTime = Time.realtimeSinceStartup,
			_testName = name ?? _testsCount.ToString()
			};
		// A duplicate name replaces the earlier timer in the table.
		_timers.AddOrSet(result._testName, result);

		return result;
	}

	public void FinishTest()
	{
		// A test started at 2.5 s and finished at 2.5375 s logs 37.5 ms.
		float finishTestTime = (Time.realtimeSinceStartup - _startTestTime) * 1000;

		Debug.Log("#### Test " + _testName + " time: " + finishTestTime + " ms");
	}

	public static void FinishTest(string name)
	{
		TestTimer test = _timers.GetValue(name);

		if(test != null)
		{
			test.FinishTest();
			_timers.Remove(test._testName);
		}
		else
		{
			Debug.LogWarning("No timer with name '" + name + "'");
		}
	}
}
