/*
 * Collects files, script types and scene objects, runs a coroutine that can be paused and
 * restarted, and sets layers on a hierarchy. Collect walks the files under a folder for each
 * pattern and hands each one to a callback that can end the walk. GetTypesInScripts and
 * GetAllObjectsInScene return filtered lists of types and GameObjects. CoroutineTask forwards to a
 * nested TaskState, which drives the caller's enumerator through its own wrapper coroutine. A
 * generation counter in TaskState lets a later Start retire the wrapper that an earlier Stop left
 * behind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SoltaVio
{
    public class AssetUtil
    {
        /// <summary>
        /// Receives the path, its index among the matches of the current pattern and that pattern's
        /// match count; returning false ends the whole search.
        /// </summary>
        public delegate bool OnSearchedFile(string path, int currCnt, int maxCount);
        private static OnSearchedFile onSearchedFile;

        /// <summary>
        /// A null callback searches nothing. Example: the filter "*.png|*.jpg" searches every
        /// subfolder for PNGs first and then for JPGs, and currCnt restarts at 0 for each pattern.
        /// </summary>
        public static void Collect(string path, string filter, OnSearchedFile callback)
        {
            if (callback != null)
            {
                onSearchedFile = callback;
                string[] extensions = filter.Split(new char[] { '|' });
                for (int i = 0; i < extensions.Length; i++)
                {
                    string[] files = Directory.GetFiles(path, extensions[i], SearchOption.AllDirectories);

                    int count = files.Length;
                    for (int ii = 0; ii < count; ii++)
                    {
                        bool ret = onSearchedFile(files[ii], ii, count);
                        if(ret == false)
                        {
                            return;
                        }
                    }
                }
            }
            onSearchedFile = null;
        }

        public static List<Type> GetTypesInScripts(Type baseClass)
        {
            List<Type> derivedClasses = new List<Type> ();
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();

            // Assembly-CSharp 등 필요한 어셈블리를 순회함.
            foreach (var assembly in assemblies)
            {
                // Only assemblies whose full name starts with "Assembly-" are scanned, so library
                // and system types are skipped.
                if (assembly.FullName.StartsWith("Assembly-") == false)
                {
                    continue;
                }

                // assembly 내의 모든 타입을 순호
                Type[] types = assembly.GetTypes();

                foreach (Type type in types)
                {
                    // Abstract types, interfaces among them, and generic types are never returned.
                    if (type.IsAbstract || type.IsGenericType)
                    {
                        continue;
                    }

                    // With an interface as the base, a type qualifies when it implements that
                    // interface either itself or through a base class, since GetInterfaces lists
                    // both; the subclass test below is then skipped.
                    if (baseClass.IsInterface)
                    {
                        Type[] interfaceTypes = type.GetInterfaces();
                        foreach(Type itype in interfaceTypes)
                        {
                            if (itype == baseClass)
                            {
                                derivedClasses.Add(type);
                                break;
                            }
                        }
                        continue;
                    }

                    // 타겟 클래스으 => 하위 클래스만 선별하여 리스팅
                    if (!type.IsSubclassOf(baseClass))
                    {
                        continue;
                    }
                    derivedClasses.Add(type);
                }
            }
            return derivedClasses;
        }

        public static List<GameObject> GetAllObjectsInScene(bool bOnlyRoot)
        {
            // Starts from every loaded GameObject, inactive ones included, and then filters by
            // parent and by hide flags.
            GameObject[] objectsInScene = (GameObject[])Resources.FindObjectsOfTypeAll(typeof(GameObject));

            List<GameObject> gameObjects = new List<GameObject> ();

            foreach (GameObject go in objectsInScene)
            {
                if (bOnlyRoot && go.transform.parent != null)
                {
                    continue;
                }

                // The flags are compared for equality rather than tested as bit masks, so objects
                // with any other combination of flags are kept.
                if (go.hideFlags == HideFlags.NotEditable || go.hideFlags == HideFlags.HideAndDontSave)
                {
                    continue;
                }

                gameObjects.Add(go);
            }

            return gameObjects;
        }
    }

    /// <summary>
    /// Handle for one restartable coroutine; every call is passed on to the TaskState it owns.
    /// </summary>
    public class CoroutineTask
    {
        private TaskState state = new TaskState();

        public class TaskState
        {
            private System.Collections.IEnumerator coroutine;
            private bool paused;
            private bool stopped;

            private bool running;
            private int generation;

            public bool IsRunning
            {
                get { return running; }
            }

            public bool Stopped
            {
                get { return stopped; }
            }

            public void Pause()
            {
                paused = true;
            }

            public void Resume()
            {
                paused = false;
            }

            /// <summary>
            /// A null process does nothing. The wrapper reads coroutine only once, a frame after it
            /// starts, so a Start made later while it is running changes only the stored field and
            /// not the enumerator being driven.
            /// </summary>
            public void Start(MonoBehaviour process, System.Collections.IEnumerator c)
            {
                if (process != null)
                {
                    coroutine = c;
                    if (IsRunning == false)
                    {
                        process.StartCoroutine(CallWrapper(++generation));
                        running = true;
                    }
                }
            }

            /// <summary>
            /// The wrapper ends at its next loop check; stopped stays true from then on.
            /// </summary>
            public void Stop()
            {
                stopped = true;
                running = false;
            }

            IEnumerator CallWrapper(int id)
            {
                // Waiting one frame lets Start set running before the loop tests it, and lets a
                // Start made in the same frame replace coroutine before it is read.
                yield return null;
                IEnumerator e = coroutine;
                // A wrapper left behind by Stop and a new Start ends here, so it neither runs
                // beside the new one nor stops it.
                while (running && id == generation)
                {
                    // While paused, the wrapper idles one frame at a time without advancing the
                    // enumerator.
                    if (paused)
                        yield return null;
                    else
                    {
                        // Each value from MoveNext is yielded to Unity, so yield instructions
                        // inside the caller's routine still take effect; a null or finished
                        // enumerator clears running and ends the wrapper.
                        if (e != null && e.MoveNext())
                        {
                            yield return e.Current;
                        }
                        else
                        {
                            running = false;
                        }
                    }
                }
            }
        }

        public void Stop()
        {
            state.Stop();
        }

        public void Start(MonoBehaviour process, IEnumerator c)
        {
            state.Start(process, c);
        }
    }
}

public static class LayerUtil
{
    /// <summary>
    /// With children set to true, every descendant at any depth gets the same layer through
    /// RecursiveLayer.
    /// </summary>
    public static void SetLayer(Transform tm, int layer, bool children = false)
    {
        tm.gameObject.layer = layer;

        if (children)
        {
            RecursiveLayer(tm, layer);
        }
    }

    private static void RecursiveLayer(Transform tm, int layer)
    {
        if(tm == null)
        {
            return;
        }

        int childCount = tm.childCount;
        for(int i = 0; i < childCount; i++)
        {
            Transform child = tm.GetChild(i);
            child.gameObject.layer = layer;
            RecursiveLayer(child, layer);
        }
    }
}
