/*
 * Forwards logs, warnings and errors to Unity's Debug only in development builds or the editor;
 * elsewhere they are dropped.
 */
using UnityEngine;

namespace TinyArmies
{ 

    public class DebugController
    {
                  
        public static void Log(string log)
        {
            // Callers still build the string even when it is dropped.
            if (Debug.isDebugBuild || Application.isEditor)
            {
                Debug.Log(log);
            }
        }

        public static void LogWarning(string warning)
        {
            if (Debug.isDebugBuild || Application.isEditor)
            {
                Debug.LogWarning(warning);
            }
        }

        public static void LogError(string errorText)
        {
            if (Debug.isDebugBuild || Application.isEditor)
            {
                Debug.LogError(errorText);
            }
        }
    }
}
