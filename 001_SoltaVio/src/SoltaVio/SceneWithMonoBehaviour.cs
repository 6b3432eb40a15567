/*
 * Base for scene root components: the static _scene is per closed generic type, so all T instances
 * share one scene, and the properties forward to it, returning null until one is set.
 */
using UnityEngine;

namespace SoltaVio
{
    public abstract class SceneWithMonoBehaviour<T> : MonoBehaviour, IScene where T : SceneWithMonoBehaviour<T>
    {
        protected static IScene _scene;

        public static IScene scene
        {
            get { return _scene; }
            set { _scene = value; }
        }
        public object UserData { get { return _scene != null ? _scene.UserData : null; } }

        public string Name { get { return _scene != null ? _scene.Name : null; } }
    }
}
