/*
 * Creates an ISARNativeWrapper on the first read of Instance and returns that same object on every
 * later read.
 */
using UnityEngine;
public static class ISARWrapper
{
	private static IISARWrapper sWrapper = null;

	public static IISARWrapper Instance
	{
		get
		{
			if (sWrapper == null)
			{
				sWrapper = new ISARNativeWrapper();
			}
			return sWrapper;
		}
	}
}
