/*
 * Finds what occupies a map column by casting one ray straight up from y -5 for 10 units at the
 * given x and z, then searches the hit objects for a component of the requested type.
 */
using UnityEngine;
using System;

public class MapUtils {
  public static GameObject[] Get(Vector3 pos) {

    RaycastHit[] hits = Physics.RaycastAll(new Vector3(pos.x, -5, pos.z), Vector3.up, 10);
    return Array.ConvertAll(hits, x => x.collider.gameObject);
  }
  public static bool HasObj<T>(GameObject[] objs) where T : UnityEngine.Object {
    return GetObj<T>(objs) != null;
  }
  public static bool HasObj<T>(Vector3 pos) where T : UnityEngine.Object {
    return GetObj<T>(pos) != null;
  }
  public static T GetObj<T>(GameObject[] objs) where T : UnityEngine.Object {
    for (int i = 0; i < objs.Length; i++) {
      var o = objs[i].GetComponent<T>();
      if (o != null) {
        return o;
      }
    }
    // default(T) is null for these Unity object types, so HasObj is false when no hit object
    // carries T.
    return default(T);
  }
  public static T GetObj<T>(Vector3 pos) where T : UnityEngine.Object {
    return GetObj<T>(Get(pos));
  }
}
