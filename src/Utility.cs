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

    /// <summary>
    /// Sorts each rectangle's edges before taking the outer min and max, so rectangles with
    /// negative width or height still combine correctly; (0,0,2,2) with (1,-1,3,1) gives
    /// (0,-1,4,3).
    /// </summary>
    public static Rect unionRect(Rect rc1, Rect rc2){
        float xMin1 = rc1.xMin, xMax1 = rc1.xMax, yMax1 = rc1.yMax, yMin1 = rc1.yMin;
        if (xMax1 < xMin1) swap<float>(ref xMax1, ref xMin1);
        if (yMax1 < yMin1) swap<float>(ref yMax1, ref yMin1);

        float xMin2 = rc2.xMin, xMax2 = rc2.xMax, yMax2 = rc2.yMax, yMin2 = rc2.yMin;        
        if (xMax2 < xMin2) swap<float>(ref xMax2, ref xMin2);
        if (yMax2 < yMin2) swap<float>(ref yMax2, ref yMin2);

        float xMin = Math.Min(xMin1, xMin2);
        float xMax = Math.Max(xMax1, xMax2);
        float yMax = Math.Max(yMax1, yMax2);
        float yMin = Math.Min(yMin1, yMin2);
        return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
    }

    /// <summary>
    /// Uses only localPosition, rect size and pivot, with no rotation or scale; size 100x50, pivot
    /// (0.5,0.5) at (10,0) gives (-40,-25,100,50).
    /// </summary>
    public static Rect boundingRect(this RectTransform trans){
        Vector2 size = trans.rect.size;
        Vector2 pivot = trans.pivot;
        return new Rect(trans.localPosition.x - size.x * pivot.x, trans.localPosition.y - size.y * pivot.y, size.x, size.y);
    }

	/// <summary>
	/// The integer Random.Range excludes its upper bound, so adding one makes max inclusive:
	/// randomInt(1,6) yields 1 through 6.
	/// </summary>
	public static int randomInt (int min, int max){
		return UnityEngine.Random.Range (min, max+1);
	}
}
