/*
 * Profiling hooks marked Conditional on UNITY_EDITOR, so their calls are left out of builds
 * without that symbol; the bodies are empty in every build.
 */
using System;
using System.Diagnostics;
using ETModel;

namespace ETHotfix
{
    public static class BattleProfiler
    {
        [Conditional("UNITY_EDITOR")]
        public static void Begin(string name)
        {
            //下位机上没有UnityEngine
        }

        [Conditional("UNITY_EDITOR")]
        public static void Begin(Type type)
        {
            //下位机上没有UnityEngine
        }
        
        [Conditional("UNITY_EDITOR")]
        public static void End()
        {
            //下位机上没有UnityEngine
        }
    }
}
