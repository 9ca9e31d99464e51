using System;
using UnityEngine;

public static class FuncRunnerExt
{
    // Want a cleaner way to make a given GameObject or Component run a Func? Try using this!
    public static void RunFunc(this GameObject self, float time, Action action)
    {
        // Keyed by instance ID, so StopRunningFuncs cancels these.
        Singleton<FuncRunner>.Inst.Run(time, action, self.GetInstanceID().ToString());
    }

    public static void RunFuncInNextFrame(this GameObject self, Action action)
    {
        Singleton<FuncRunner>.Inst.RunInNextFrame(action, self.GetInstanceID().ToString());
    }

    public static void StopRunningFuncs(this GameObject self)
    {
        Singleton<FuncRunner>.Inst.KillFuncs(self.GetInstanceID().ToString());
    }
}
