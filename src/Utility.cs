using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using DG.Tweening;

public static class Utility {
	public delegate void EscapeKeyCallback();
	public static List<EscapeKeyCallback> myEscapeCallbacks = new List<EscapeKeyCallback>();

	public static void swap<T>(ref T lhs, ref T rhs){
		var temp = lhs;
		lhs = rhs;
		rhs = temp;
	}

    public static Rect unionRect(Rect rc1, Rect rc2){
        float xMin = rc1.xMin, xMax = rc1.xMax, yMax = rc1.yMax, yMin = rc1.yMin;
        // A negative width or height gives xMax below xMin, so each edge pair is put in order
        // before merging.
        if (xMax < xMin) swap<float>(ref xMax, ref xMin);
        if (yMax < yMin) swap<float>(ref yMax, ref yMin);

        float xMin1 = rc2.xMin, xMax1 = rc2.xMax, yMax1 = rc2.yMax, yMin1 = rc2.yMin;        
        if (xMax1 < xMin1) swap<float>(ref xMax1, ref xMin1);
        if (yMax1 < yMin1) swap<float>(ref yMax1, ref yMin1);

        float x = Math.Min(xMin, xMin1);
        float xMax2 = Math.Max(xMax, xMax1);
        float yMax2 = Math.Max(yMax, yMax1);
        float yMin2 = Math.Min(yMin, yMin1);
        // Example: (0,0,2,2) and (3,1,-1,4) give (0,0,3,5).
        return new Rect(x, yMin2, xMax2 - x, yMax2 - yMin2);
    }

    public static Rect boundingRect(this RectTransform trans){
        Vector2 size = trans.rect.size;
        Vector2 pivot = trans.pivot;
        return new Rect(trans.localPosition.x - size.x * pivot.x, trans.localPosition.y - size.y * pivot.y, size.x, size.y);
    }

	public static int randomInt (int min, int max){
		// Unity's integer Range excludes its upper bound, so max+1 makes max reachable;
		// randomInt(1, 6) returns 1 through 6.
		return UnityEngine.Random.Range (min, max+1);
	}
}
