/*
 * Hands objects back in last-in first-out order and calls the creator only when no recycled object
 * is waiting.
 */
using System;
using System.Collections.Generic;

public class ObjectPool<T> {
    private Func<T> creator;
    private Stack<T> queue = new Stack<T>();

    public ObjectPool(Func<T> creator) {
        this.creator = creator;
    }

    public T Get() {
        return (queue.Count == 0) ? creator() : queue.Pop();
    }

    public void Recycle(T o) {
        queue.Push(o);
    }
}
