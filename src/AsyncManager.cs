using System;
using System.Collections;
using System.Runtime.CompilerServices;
using peldador.Utils;
using UnityEngine;

/// <summary>
/// Runs routines on their owner, so they end with it; routines with no owner run on the
/// GameTimeScheduler. Waits are in game time.
/// </summary>
public static class AsyncManager
{
	private static readonly ConditionalWeakTable<Coroutine, MonoBehaviour> sOwners = new ConditionalWeakTable<Coroutine, MonoBehaviour>();

	public static Coroutine Execute(MonoBehaviour owner, Func<IEnumerator> routine)
	{
		MonoBehaviour runner = owner ?? GameTimeScheduler.Instance;
		Coroutine coroutine = runner.StartCoroutine(routine());
		sOwners.AddOrUpdate(coroutine, runner);
		return coroutine;
	}

	/// <summary>
	/// Runs the action after that many seconds of game time.
	/// </summary>
	public static Coroutine ExecuteAction(MonoBehaviour owner, float seconds, Action action)
	{
		return Execute(owner, () => WaitAndRun(seconds, action));
	}

	public static void Stop(Coroutine coroutine)
	{
		MonoBehaviour runner;
		if (sOwners.TryGetValue(coroutine, out runner) && runner != null)
		{
			runner.StopCoroutine(coroutine);
		}
	}

	private static IEnumerator WaitAndRun(float seconds, Action action)
	{
		yield return new WaitForSeconds(seconds);
		action();
	}
}
