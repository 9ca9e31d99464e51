/*
 * Keeps one object pool per string key and hands out and takes back GameObjects for map tiles,
 * creatures and treasure. Start fills each pool ahead of play by drawing many objects at once and
 * then returning them all. Get takes a live object from the pool, stamps its key on a PrefabRoot
 * component and activates it. PoolDestroy walks the object and its active children, returns each
 * one that carries a known pool key, and destroys whatever has no pool. A Get'd object remembers
 * its key, so only objects from Get return to a pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;

public class MapPoolManager : Singleton<MapPoolManager>
{
    /// <summary>
    /// Each factory loads a prefab from the "Floors/" resource folder, except "hole", which makes
    /// an empty GameObject. Get with a key missing here throws a KeyNotFoundException from the
    /// dictionary indexer.
    /// </summary>
    Dictionary<string, ObjectPool<GameObject>> prefabs = new Dictionary<string, ObjectPool<GameObject>> {
        {"tree_01", new ObjectPool<GameObject>(()=>{
            return Utils.MakeResObj<GameObject>("Floors/tree_01");
        })},
        {"tree_02", new ObjectPool<GameObject>(()=>{
            return Utils.MakeResObj<GameObject>("Floors/tree_02");
        })},
        {"tree_03", new ObjectPool<GameObject>(()=>{
            return Utils.MakeResObj<GameObject>("Floors/tree_03");
        })},
        {"tree_04", new ObjectPool<GameObject>(()=>{
            return Utils.MakeResObj<GameObject>("Floors/tree_04");
        })},
        {"grass_01", new ObjectPool<GameObject>(()=>{
            return Utils.MakeResObj<GameObject>("Floors/grass_01");
        })},
        {"grass_02", new ObjectPool<GameObject>(()=>{
            return Utils.MakeResObj<GameObject>("Floors/grass_02");
        })},
        {"grass_03", new ObjectPool<GameObject>(()=>{
            return Utils.MakeResObj<GameObject>("Floors/grass_03");
        })},
        {"grass_04", new ObjectPool<GameObject>(()=>{
            return Utils.MakeResObj<GameObject>("Floors/grass_04");
        })},
        {"hole", new ObjectPool<GameObject>(()=>{
            return new GameObject();
        })},
        {"flower_01_full", new ObjectPool<GameObject>(()=>{
            return Utils.MakeResObj<GameObject>("Floors/flower_01_full");
        })},
        {"shooter_flower_animated", new ObjectPool<GameObject>(()=>{
            return Utils.MakeResObj<GameObject>("Floors/shooter_flower_animated");
        })},
        {"bee", new ObjectPool<GameObject>(()=>{
            return Utils.MakeResObj<GameObject>("Floors/bee");
        })},
        {"frog", new ObjectPool<GameObject>(()=>{
            return Utils.MakeResObj<GameObject>("Floors/frog");
        })},
        {"snake", new ObjectPool<GameObject>(()=>{
            return Utils.MakeResObj<GameObject>("Floors/snake");
        })},
        {"nail_board", new ObjectPool<GameObject>(()=>{
            return Utils.MakeResObj<GameObject>("Floors/nail_board");
        })},
        {"trunk_01", new ObjectPool<GameObject>(()=>{
            return Utils.MakeResObj<GameObject>("Floors/trunk_01");
        })},
        {"log", new ObjectPool<GameObject>(()=>{
            return Utils.MakeResObj<GameObject>("Floors/log");
        })},
        {"lotus_leaf", new ObjectPool<GameObject>(()=>{
            return Utils.MakeResObj<GameObject>("Floors/lotus_leaf");
        })},
        {"chest", new ObjectPool<GameObject>(()=>{
            return Utils.MakeResObj<GameObject>("Floors/chest");
        })},
        {"key", new ObjectPool<GameObject>(()=>{
            return Utils.MakeResObj<GameObject>("Floors/key");
        })},
    };

    /// <summary>
    /// Reused by every PoolDestroy call so that collecting child components does not allocate a new
    /// list each time.
    /// </summary>
    List<PrefabRoot> prefabRootsReuse = new List<PrefabRoot>();

    /// <summary>
    /// Counts per key: 13 terrain keys at 120, 4 creature keys at 60 and 2 treasure keys at 10, for
    /// 1560 + 240 + 20 = 1820 Get calls at startup.
    /// </summary>
    void Start()
    {
        var terrainKeys = new string[]{ "tree_01" , "tree_02" , "tree_03" , "tree_04" , "grass_01" , "grass_02" , "grass_03" , "grass_04" , "hole" , "log" , "nail_board" , "trunk_01" , "flower_01_full" };
        foreach (var key in terrainKeys) {
            Prewarm(key, 120);
        }
        var creatureKeys = new string[] { "shooter_flower_animated", "bee", "frog", "snake" };
        foreach (var key in creatureKeys) {
            Prewarm(key, 60);
        }
        var treasureKeys = new string[] { "chest", "key" };
        for (var i = 0; i < treasureKeys.Length; i++) {
            Prewarm(treasureKeys[i], 10);
        }
    }

    /// <summary>
    /// Every object is held before any is returned. Returning each one right away could let the
    /// next Get reuse it and leave the pool holding a single object.
    /// </summary>
    void Prewarm(string key, int count) {
        var stack = new Stack();
        for (var i = 0; i < count; i++) {
            stack.Push(Get(key));
        }
        while (stack.Count > 0) {
            PoolDestroy(stack.Pop() as GameObject);
        }
    }

    public GameObject Get(string key) {
        GameObject go = prefabs[key].Get();
        // Unity's bool conversion treats a destroyed object as false, so stale entries, such as
        // pooled objects destroyed elsewhere, are skipped until a live one comes out.
        while (!go) {
            go = prefabs[key].Get();
        }
        // The stamped key is what _PoolDestroy later reads to find the pool this object goes back
        // to.
        go.EnsureComp<PrefabRoot>().poolKey = key;
        go.SetActive(true);
        return go;
    }
    public void PoolDestroy(GameObject o)
    {
        prefabRootsReuse.Clear();
        // Passing false skips inactive objects. The object itself is included when it is active
        // and has a PrefabRoot.
        o.GetComponentsInChildren(false, prefabRootsReuse);
        var foundOriginal = false;
        for (var i = 0; i < prefabRootsReuse.Count; i++) {
            var go = prefabRootsReuse[i].gameObject;
            _PoolDestroy(go);
            if (go == o) {
                foundOriginal = true;
            }
        }
        // The root had no PrefabRoot (or was inactive), so it is destroyed. Children recycled
        // above were already moved under the manager, so they are not destroyed with it.
        if (!foundOriginal) {
            Destroy(o);
        }
    }
    /// <summary>
    /// Handles one object: recycles it if its PrefabRoot names an existing pool, otherwise destroys
    /// it.
    /// </summary>
    void _PoolDestroy(GameObject o)
    {
        PrefabRoot root = o.GetComponent<PrefabRoot>();
        if (root && root.poolKey != null && prefabs.ContainsKey(root.poolKey))
        {
            o.StopRunningFuncs();
            // Passing false kills the transform's DOTween tweens without jumping them to their end
            // values, so a recycled object does not keep moving.
            o.transform.DOKill(false);
            // Moving the object under the manager detaches it from its old parent, so destroying
            // that parent later leaves it intact. Passing false keeps its local transform values
            // instead of world ones.
            o.transform.SetParent(transform, false);
            o.SetActive(false);
            prefabs[root.poolKey].Recycle(o);
        }
        else
        {
            Destroy(o);
        }
    }
}
