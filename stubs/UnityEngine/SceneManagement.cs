// Stand-in for the game engine's scene loading: the host hands in the builder of each scene; a load
// drops every object at the end of the frame and runs the builder again.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static readonly List<Action> scenesInBuild = new List<Action>();
        static int pending = -1;

        public static void LoadScene(int sceneBuildIndex)
        {
            pending = sceneBuildIndex;
        }

        internal static void LoadPending()
        {
            if (pending < 0)
            {
                return;
            }
            int index = pending;
            pending = -1;
            MonoBehaviour.Clear();
            Physics.Clear();
            MonoBehaviour.loading = true;
            try
            {
                scenesInBuild[index]();
            }
            finally
            {
                MonoBehaviour.loading = false;
            }
            MonoBehaviour.Wake();
        }
    }
}
