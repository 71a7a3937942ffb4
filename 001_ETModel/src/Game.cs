/*
 * Owns the process-wide scene, event system and object pool, creating each lazily on first access,
 * and drives the frame loop. State exposes the last phase marker set by Update, LateUpdate and
 * FrameUpdate, from 100 to 800. PostFrame queues actions that the next FrameUpdate runs once.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    public static class Game
    {
        private static int s_State = 0;

        public static Scene Scene
        {
            get
            {
                if (s_Scene != null)
                {
                    return s_Scene;
                }
				s_Scene = new Scene();
                return s_Scene;
            }
        }
        
        private static Scene s_Scene;
        
        private static EventSystem s_EventSystem;
        
        public static EventSystem EventSystem => s_EventSystem ?? (s_EventSystem = new EventSystem());
        
        private static ObjectPool s_ObjectPool;

        public static ObjectPool ObjectPool => s_ObjectPool ?? (s_ObjectPool = new ObjectPool());

        public static int State => s_State;

        public static void Close()
        {
            // Requires the scene to have been created through Scene. After Close, the next access
            // to Scene, EventSystem or ObjectPool builds a fresh instance.
            s_Scene.Dispose();
            
            s_Scene = null;
            s_ObjectPool = null;
            s_EventSystem = null;
        }

        public static void Update()
        {
            s_State = 100;
            OneThreadSynchronizationContext.Instance.Update();
            s_State = 200;
            EventSystem.Update();
            s_State = 300;
        }

        public static void LateUpdate()
        {
            s_State = 400;
            EventSystem.LateUpdate();
            s_State = 500;
        }

        private static List<Action> s_FrameActions = new List<Action>();
        private static List<Action> s_FrameActions2 = new List<Action>();

        public static void FrameUpdate()
        {
            s_State = 600;
            // Double buffer: actions posted while the batch runs go into the emptied list and wait
            // for the next frame, so the list being enumerated is never modified.
            ObjectHelper.Swap(ref s_FrameActions, ref s_FrameActions2);
            s_State = 700;
            foreach (Action t in s_FrameActions2)
            {
                try
                {
                    // Each action's exception is logged so that one failing action does not stop
                    // the rest of the batch.
                    t();
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }

            s_FrameActions2.Clear();
            s_State = 800;
        }
        
        public static void PostFrame(Action action)
        {
            s_FrameActions.Add(action);
        }
    }
}
