/*
 * Shared helpers: small integer grid types, weighted random picks, extension methods on
 * transforms, vectors and lists, mesh pivot and scale edits, resource instantiation and a
 * wrap-around 2D array. IntVec2 lives on the XZ plane: its y becomes world z in ToVector3, and
 * world z becomes y in RoundToInt. KeyProb tables are built with ToAdditive and then queried with
 * FetchKeyByProb.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public struct IntVec2 {
  public int x;
  public int y;

  public IntVec2(int x, int y) {
    this.x = x;
    this.y = y;
  }

  /// <summary>
  /// Manhattan distance: from (1,2) to (4,0) it is 3 + 2 = 5.
  /// </summary>
  public int RectDistance(IntVec2 b) {
    return Mathf.Abs(b.x - x) + Mathf.Abs(b.y - y);
  }

  public override string ToString () {
    return x + ", " + y;
  }

  public Vector3 ToVector3(float yIn3D = 0) {
    return new Vector3(x, yIn3D, y);
  }

  /// <summary>
  /// The type check rejects boxed values of other types; the base ValueType comparison then
  /// compares the x and y fields.
  /// </summary>
  public override bool Equals(object obj) {
    // If parameter is null return false.
    if (obj == null || GetType() != obj.GetType()) {
      return false;
    }

    return base.Equals (obj);
  }

  public override int GetHashCode() {
    return x + y * 13;
  }

  public IntVec2 PositiveMod(IntVec2 val) {
    return new IntVec2(x.PositiveMod(val.x), y.PositiveMod(val.y));
  }

  public static bool operator ==(IntVec2 a, IntVec2 b) {
    return a.Equals(b);
  }

  public static bool operator !=(IntVec2 a, IntVec2 b) {
    return !a.Equals(b);
  }

  public static IntVec2 operator+(IntVec2 a, IntVec2 b) {
    return new IntVec2(a.x + b.x, a.y + b.y);
  }

  public static IntVec2 operator-(IntVec2 a, IntVec2 b) {
    return new IntVec2(a.x - b.x, a.y - b.y);
  }
}

public struct IntRect {
  public IntVec2 min;
  public IntVec2 max;

  public IntRect(IntVec2 min, IntVec2 max) {
    this.min = min;
    this.max = max;
  }

  // all points on edge or inside of rect
  public bool ContainsPoint(IntVec2 p) {
    return p.x >= min.x
      && p.x <= max.x
      && p.y >= min.y
      && p.y <= max.y;
  }
}

public struct Range<T> {
  public T a;
  public T b;
  public Range(T a, T b) {
    this.a = a;
    this.b = b;
  }

  private static Range<float> FloatRange(float a, float b) {
    return new Range<float>(a, b);
  }

  private static Range<int> IntRange(int a, int b) {
    return new Range<int>(a, b);
  }
}

public class KeyProb<T> {
  public T key;
  public float prob;

  public KeyProb(T key, float prob) {
    this.key = key;
    this.prob = prob;
  }

  /// <summary>
  /// Converts weights into cumulative fractions of the total, so weights 1 and 3 give 0.25 and 1.0.
  /// KeyProb is a class, so newKp is the same object as the input entry, and the input list's
  /// probabilities are overwritten too.
  /// </summary>
  public static List<KeyProb<T>> ToAdditive(List<KeyProb<T>> probList) {
    var newList = new List<KeyProb<T>>();
    float sum = 0;
    foreach (var kp in probList) {
      var newKp = kp;
      sum += newKp.prob;
      newKp.prob = sum;
      newList.Add(newKp);
    }
    for (int i = 0; i != newList.Count; ++i) {
      var kp = newList[i];
      kp.prob = kp.prob / sum;
      newList[i] = kp;
    }
    return newList;
  }

  /// <summary>
  /// Returns the first key whose cumulative value exceeds val; with 0.25 and 1.0, val 0.3 picks the
  /// second. val is expected in [0, 1), and a val at or above the last value returns default(T).
  /// </summary>
  public static T FetchKeyByProb(List<KeyProb<T>> table, float val) {
    foreach (var kp in table) {
      if (val < kp.prob) {
        return kp.key;
      }
    }
    return default(T);
  }
}

public static class Utils {
  public static float RandomSign() {
    // Random.value lies in 0 to 1 inclusive, and a value of exactly 0.5 or more yields 1.
    return UnityEngine.Random.value >= 0.5f ? 1 : -1;
  }

  public static int RandomSignInt() {
    return UnityEngine.Random.value >= 0.5f ? 1 : -1;
  }

  /// <summary>
  /// The angle is in radians across a full turn on the XZ plane.
  /// </summary>
  public static Vector3 RandomPlanarDir() {
    float angle = UnityEngine.Random.Range(0, Mathf.PI * 2);
    return new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)).normalized;
  }

  /// <summary>
  /// Angles here are in degrees, unlike the overload above.
  /// </summary>
  public static Vector3 RandomPlanarDir(float minAngle, float maxAngle) {
    float degree = UnityEngine.Random.Range(minAngle, maxAngle);
    return new Vector3(Mathf.Cos(degree *  Mathf.Deg2Rad), 0, Mathf.Sin(degree * Mathf.Deg2Rad)).normalized;
  }

  /// <summary>
  /// Rotates forward about the world Y axis by a random number of degrees.
  /// </summary>
  public static Vector3 RandomPlanarDir(Vector3 forward, float min, float max) {
    float degree = UnityEngine.Random.Range(min, max);
    return (Quaternion.Euler(0, degree, 0) * forward).normalized;
  }

  /// <summary>
  /// Picks one of the four axis directions on the XZ plane, each with equal odds.
  /// </summary>
  public static Vector3 RandomFacing() {
    if (UnityEngine.Random.value < 0.5) {
      return new Vector3(RandomSign(), 0, 0);
    } else {
      return new Vector3(0, 0, RandomSign());
    }
  }

  public static void CopyFrom(this Transform self, Transform src) {
    self.position = src.position;
    self.rotation = src.rotation;
    self.localScale = src.localScale;
  }

  /// <summary>
  /// An unknown layer name makes NameToLayer return -1.
  /// </summary>
  public static void SetLayersRecursively(this Transform trans, string name) {
    trans.gameObject.layer = LayerMask.NameToLayer(name);
    foreach(Transform child in trans) {
      SetLayersRecursively(child, name);
    }
  }

  /// <summary>
  /// These set the world position, not the local one.
  /// </summary>
  public static void SetX(this Transform v, float val) {
    v.position = new Vector3(val, v.position.y, v.position.z);
  }

  public static void SetY(this Transform v, float val) {
    v.position = new Vector3(v.position.x, val, v.position.z);
  }

  public static void SetZ(this Transform v, float val) {
    v.position = new Vector3(v.position.x, v.position.y, val);
  }

  public static T Comp<T>(this Component self) {
    return self.GetComponent<T>();
  }

  public static T Comp<T>(this GameObject self) {
    return self.GetComponent<T>();
  }

  /// <summary>
  /// Returns the existing component or adds one, so calling twice never adds a second.
  /// </summary>
  public static T EnsureComp<T>(this GameObject self) where T : Component {
    var res = self.GetComponent<T>();
    if (res == null) {
      return self.AddComponent<T>();
    }
    return res;
  }

  public static Vector2 withX(this Vector2 v, float val) {
    return new Vector2(val, v.y);
  }

  public static Vector2 withY(this Vector2 v, float val) {
    return new Vector2(v.x, val);
  }

  public static IntVec2 RoundToInt(this Vector3 v) {
    return new IntVec2(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.z));
  }

  public static Vector3 DivBy(this Vector3 v, Vector3 b) {
    return new Vector3(v.x / b.x, v.y / b.y, v.z / b.z);
  }

	public static Vector3 withX(this Vector3 v, float val) {
    return new Vector3(val, v.y, v.z);
  }

  public static Vector3 withY(this Vector3 v, float val) {
    return new Vector3(v.x, val, v.z);
  }

  public static Vector3 withZ(this Vector3 v, float val) {
    return new Vector3(v.x, v.y, val);
  }

  /// <summary>
  /// C# % keeps the sign of v, so -1 mod 5 is -1, which is then shifted to 4. An m of zero throws.
  /// </summary>
  public static int PositiveMod(this int  v, int m) {
    int mod = v % m;
    if(mod < 0) {
      mod += m;
    }
    return mod;
  }


	/// <summary>
	/// dst must cover src shifted by the offsets, since src[m,n] lands at dst[m+xOffset,
	/// n+yOffset].
	/// </summary>
	public static void CopyArray2D<T>(T[,] src, T[,] dst, int xOffset, int yOffset) {
		for(int m = 0; m < src.GetLength(0); ++m) {
			for(int n = 0; n < src.GetLength(1); ++n) {
        dst[m + xOffset, n + yOffset] = src[m, n];
			}
		}
	}


	/// <summary>
	/// Appends the tweens in argument order, so they play one after another.
	/// </summary>
	public static Tween Make(this Sequence seq, params Tween[] tweens) {
		foreach (var tween in tweens) {
      seq.Append(tween);
		}
		return seq;
	}


	public static T MakeResObj<T>(string path) where T: UnityEngine.Object {
		return UnityEngine.Object.Instantiate(Resources.Load(path, typeof(T))) as T;
	}

  public static T MakeResObj<T>(string path, Vector3 position, Quaternion rotation) where T: UnityEngine.Object {
	  return UnityEngine.Object.Instantiate(Resources.Load(path, typeof(T)),
		  	                                position, rotation) as T;
  }

  /// <summary>
  /// Profiler values are in bytes, and two integer divisions by 1024 log whole megabytes,
  /// truncated.
  /// </summary>
  public static void DumpMemoryStats() {
    Debug.Log("mono heap size: " +
              UnityEngine.Profiler.GetMonoHeapSize() / 1024 / 1024);
    Debug.Log("mono heap used: " +
              UnityEngine.Profiler.GetMonoUsedSize() / 1024 / 1024);
    Debug.Log("total reserverd: " +
              UnityEngine.Profiler.GetTotalReservedMemory() / 1024 / 1024);
    Debug.Log("total allocated: " +
              UnityEngine.Profiler.GetTotalAllocatedMemory() / 1024 / 1024);
    Debug.Log("total unused reserve: " +
              UnityEngine.Profiler.GetTotalUnusedReservedMemory() / 1024 / 1024);
  }

  /// <summary>
  /// Gives the origin's position inside the bounds as a 0 to 1 fraction per axis; bounds from -1 to
  /// 1 on x give 0.5.
  /// </summary>
  public static Vector3 GetPivotPoint(Mesh mesh) {
    var bounds = mesh.bounds;
    return new Vector3(
        -bounds.min.x / bounds.size.x,
        -bounds.min.y / bounds.size.y,
        -bounds.min.z / bounds.size.z);
  }

  /// <summary>
  /// Shifts every vertex so the origin lands at the requested fraction. On x, with current pivot
  /// 0.5, target 0 and size 2, deltaPivot is -1. The vertices then move by +1, min becomes 0 and
  /// the new pivot is 0.
  /// </summary>
  public static void SetPivotPoint(Mesh mesh, Vector3 pivot) {
    var bounds = mesh.bounds;
    var curPivot = GetPivotPoint(mesh);
    var deltaPivot = Vector3.Scale(pivot - curPivot, bounds.size);

    var verts = mesh.vertices;
    for (int i = 0; i != verts.Length; ++i) {
      verts[i] -= deltaPivot;
    }
    mesh.vertices = verts;
    mesh.RecalculateBounds();
  }

  /// <summary>
  /// Scales about the mesh origin, so the pivot fractions stay unchanged.
  /// </summary>
  public static void ScaleMesh(Mesh mesh, float scale) {
    var verts = mesh.vertices;
    for (int i = 0; i != verts.Length; ++i) {
      verts[i] = verts[i] * scale;
    }

    mesh.vertices = verts;
    mesh.RecalculateBounds();
  }


  /// <summary>
  /// Keeps left's order and duplicates; each Contains is a linear scan of right.
  /// </summary>
  public static List<T> Intersect<T>(this List<T> left, List<T> right) {
    List<T> intersect = new List<T>();
    foreach (var it in left) {
      if (right.Contains(it)) {
        intersect.Add(it);
      }
    }
    return intersect;
  }

  public static List<T> Exclude<T>(this List<T> left, List<T> right) {
    List<T> exclude = new List<T>();
    foreach (var it in left) {
      if (!right.Contains(it)) {
        exclude.Add(it);
      }
    }
    return exclude;
  }

  /// <summary>
  /// Works in viewport coordinates with strict comparisons, so the edges 0 and 1 count as outside;
  /// depth is not checked.
  /// </summary>
  public static bool IsInsideScreen(Vector3 position)
  {
    var screenPos = Camera.main.WorldToViewportPoint(position);

    if(screenPos.x > 0f && screenPos.x < 1f && screenPos.y > 0f && screenPos.y < 1f)
    {
      return true;
    }

    return false;
  }
}

/// <summary>
/// Indices wrap on both axes: with sizeX 4, x = -1 reads column 3 and x = 5 reads column 1.
/// </summary>
public class CircularArray2D<T> {
  private T[,] data;
  private int sizeX;
  private int sizeY;

  public CircularArray2D(int x, int y) {
    data = new T[x, y];
    sizeX = x;
    sizeY = y;
  }

  public T this[int x, int y] {
    get {
      return data[x.PositiveMod(sizeX), y.PositiveMod(sizeY)];
    }
    set {
      data[x.PositiveMod(sizeX), y.PositiveMod(sizeY)] = value;
    }
  }

  /// <summary>
  /// Any index other than 0 or 1 returns sizeX.
  /// </summary>
  public int GetLength(int index) {
    if (index == 0) {
      return sizeX;
    } else if (index == 1) {
      return sizeY;
    }

    return sizeX;
  }
}
