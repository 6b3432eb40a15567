/*
 * A global singleton, created at startup, that owns scene switching and asset loading. OnAwake
 * wraps each IScene type carrying a SceneAttribute in TScene<T> and keys it by scene name. A stack
 * holds the live scenes, and only the top one gets Update and LoadComplete. ChangeScene replaces
 * the top, PushScene disables the top and loads on top of it, and PopScene unloads the top and
 * re-enables the scene below. Scenes ask for loads through Scene.IContext. Each request goes into
 * _queue and restarts internalLoadAsset, which drains the queue in order and then calls
 * LoadLevelComplete.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;

namespace SoltaVio
{
	[GlobalManager]
	public class SceneMgr : TManager<SceneMgr>, Scene.IContext
	{
		/// <summary>
		/// First in, first out. The head is removed only after its load finishes and its callback
		/// runs.
		/// </summary>
		private List<AssetLoadInfo> _queue = new List<AssetLoadInfo>();
		/// <summary>
		/// The top of the stack is the active scene.
		/// </summary>
		Stack<Scene> _stack = new Stack<Scene>();
		Dictionary<string,Scene> _scenes = new Dictionary<string, Scene>();
		/// <summary>
		/// True while internalLoadAsset drains the queue. It goes back to false after the loop,
		/// even when the loop ends through an exception break.
		/// </summary>
		bool _isLoading = false;

		void Scene.IContext.LoadAsset(AssetLoadInfo info)
		{
			LoadAsset(info);
		}
		void Scene.IContext.LoadAsset(AssetLoadInfo[] list)
		{
			LoadAsset(list);
		}
		void Scene.IContext.UnLoadScene( string sceneName )
		{
			SceneManager.UnloadScene( sceneName );
		}
		void Scene.IContext.LoadScene( string sceneName, bool addtive )
		{
			// Scene loads share the queue with resource loads. The additive flag is set after
			// construction.
			AssetLoadInfo info = new AssetLoadInfo( AssetLoadInfo.TYPE.SCENE, sceneName, false, true, ThreadPriority.High );
			info.addtive = addtive;
			LoadAsset( info );
		}
		void Scene.IContext.EnableScene( string sceneName, bool enable )
		{
			var scene = SceneManager.GetSceneByName( sceneName );
			// A name that matches no loaded scene is ignored.
			if( scene.IsValid() )
			{
				GameObject[] gameObjs = scene.GetRootGameObjects();
				if( gameObjs != null )
				{
					for( int i = 0, icount = gameObjs.Length; i < icount; ++i )
						gameObjs[i].SetActive( enable );
				}
			}
		}
		void Scene.IContext.SetScene( Scene scene )
		{
            // Pushes without disabling or unloading the current top.
            _stack.Push(scene);
        }
		[RuntimeInitializeOnLoadMethod]
		static void Init()
		{
			// RuntimeInitializeOnLoadMethod runs this at startup, so the manager exists before any
			// scene calls it. The IsCreated check stops a second instance.
			if( !TManager<SceneMgr>.IsCreated() )
				TManager<SceneMgr>.Create();

			// Keeps coroutines and loads running while the app is out of focus.
			Application.runInBackground = true;
		}
		protected override void OnAwake()
		{
			// Types without a SceneAttribute or with an empty scene name are skipped. A duplicate
			// name makes Add throw, which is caught and logged, so the first registration stays.
			List<Type> types = AssetUtil.GetTypesInScripts( typeof(IScene) );
			for( int j = 0, jcount = types.Count; j < jcount; ++j )
			{
				Type type = types[j];
				Type genericType = typeof(TScene<>);
				Type target = genericType.MakeGenericType(type);
				if( target == null ) Debug.Log("SceneMgr::OnAwake()=> no targettype");
				var attrs = type.GetCustomAttributes( typeof(SceneAttribute), true );
				var att = attrs.Length > 0 ? attrs[0] as SceneAttribute : null;

				if( att != null && !string.IsNullOrEmpty(att.sceneName) )
				{
					Scene scene = null;
					try{
						// TScene<T> must have a constructor that takes the scene name as its one
						// string argument.
						scene = Activator.CreateInstance( target, att.sceneName ) as Scene;
						_scenes.Add( att.sceneName, scene );
						scene.SetContext( this );
					}
					catch( Exception e )
					{
						Debug.Log("SceneMgr::OnAwake=>"+e+"-"+att.sceneName );
					}
				}
			}
		}

		void Update()
		{
			// Scenes below the top receive no Update.
			if( _stack.Count > 0 )
                _stack.Peek().Update();
		}



		public static void ChangeScene( string sceneName, bool addtive = false, object userData = null)
		{
            SceneMgr smgr = SceneMgr.Instance;
            if (smgr == null) return;

            var stack = smgr._stack;
            // Pending loads from the outgoing scene are dropped before the switch.
            smgr._queue.Clear();

			Scene newScene = null;
			// An unknown name changes nothing, and the old scene stays on top.
			if( smgr._scenes.TryGetValue( sceneName, out newScene ) )
			{
				if(stack.Count>0)
				{
				    // The old scene is popped and unloaded before the new one loads, so stack
				    // depth stays the same.
				    Scene oldScene = stack.Pop();
					oldScene.UnLoad();
				}
                newScene.Load( addtive, userData );
				stack.Push( newScene );
			}
		}
		public static void PushScene( string sceneName, object userData = null)
		{
            SceneMgr smgr = SceneMgr.Instance;
			if( smgr == null ) return;

            var stack = smgr._stack;
	
			Scene newScene = null;
			if( smgr._scenes.TryGetValue( sceneName, out newScene ) )
			{
				if( newScene != null )
				{
					if(stack.Count>0)
					{
						// The old scene stays in the stack, only disabled, so PopScene can
						// re-enable it. The push always loads additively.
						Scene oldScene = stack.Peek();
						oldScene.Disable();
					}
					newScene.Load( true , userData );
					stack.Push( newScene );
				}
			}
		}
		
		public static void PopScene()
		{
            SceneMgr smgr = SceneMgr.Instance;
            if (smgr == null) return;

            var stack = smgr._stack;

            if (stack.Count > 0)
            {
                var popScene = stack.Pop();
                popScene.UnLoad();
            }
            if (stack.Count > 0)
            {
                Scene topScene = stack.Peek();
                topScene.Enable();
            }

			// Hidden even when the stack was empty.
			UIIndigator.HideIndigator();
		}

		public static bool IsLoading()
		{
			SceneMgr smgr = SceneMgr.Instance;
			return smgr._isLoading;
		}

		void LoadAsset(AssetLoadInfo info)
		{
			// Stopping and restarting the coroutine by name makes every enqueue restart the loader
			// from its top. Finished items are already removed, so processing resumes at the
			// current head.
			this.LockQueues();
			_queue.Add( info );
           this.UnLoackQueues();
		}
		void LoadAsset(AssetLoadInfo[] list)
		{
			this.LockQueues();
			_queue.AddRange( list );
            this.UnLoackQueues();
        }
		public List<AssetLoadInfo> Queues() { return _queue; }
        public void LockQueues()
        {
            StopCoroutine("internalLoadAsset");
        }
        public void UnLoackQueues()
        {
            StartCoroutine("internalLoadAsset", this);
        }


		IEnumerator internalLoadAsset( SceneMgr context )
		{
			
			// Shows the indicator and polls every 0.1 s until its animation stops, so loading
			// starts only after that animation finishes.
			UIIndigator.ShowIndigator ();

			while( true )
			{

				yield return new WaitForSeconds( 0.1f );

				if( !UIIndigator.IsPlayUI() )
					break;

			}

			_isLoading = true;

			List<AssetLoadInfo> queues = context.Queues();

			int count = 0;
			while( queues.Count != 0 )
			{
				count++;
				AssetLoadInfo info = queues[0];

				if( info.streaming )
				{
					// The priority is set per item and reset to High once the queue is drained.
					Application.backgroundLoadingPriority = info.priority;
					try
					{
						// An item that already has a pending operation, such as after a restart,
						// waits on that same operation instead of starting a new one.
						if( info.async == null )
						{
							if( info.type == AssetLoadInfo.TYPE.SCENE )
							{
								info.async = SceneManager.LoadSceneAsync( info.path, info.addtive ? LoadSceneMode.Additive : LoadSceneMode.Single );
							}
							else if( info.type == AssetLoadInfo.TYPE.RESOURCE )
							{
								info.async = Resources.LoadAsync( info.path );
							}
						}
					}catch( Exception e )
					{
						Debug.LogError( e );
						// The failing item stays at the head, so the next restart tries it again.
						break;
					}

					// If neither type matched, async stays null and there is nothing to wait on.
					while( info.async != null && !info.async.isDone )
						yield return true;

					// Only resource requests carry an asset, and scene operations leave info.asset
					// unset. Clearing async lets the item be treated as done.
					if( info.async is ResourceRequest ) info.asset = ((ResourceRequest)info.async).asset;
					info.async = null;
				}
				else
				{
					try
					{
						if( info.type == AssetLoadInfo.TYPE.SCENE )
						{
							SceneManager.LoadScene( info.path, info.addtive ? LoadSceneMode.Additive : LoadSceneMode.Single );
						}
						else if( info.type == AssetLoadInfo.TYPE.RESOURCE )
						{
							info.asset = Resources.Load( info.path );
						}
					}catch( Exception e )
					{
						Debug.LogError( e );
						break;
					}
				}

				// The callback runs while the item is still at index 0.
				if( info.func != null ) info.func.Invoke( info );
				queues.RemoveAt(0);

				// Waits one frame between items, so at most one item finishes per frame.
				yield return true;
			}
			
			_isLoading = false;
			Application.backgroundLoadingPriority = ThreadPriority.High;
			// Notifies the top scene only after the queue has ended.
			context.LoadLevelComplete();
			UIIndigator.HideIndigator();
		}
		public void LoadLevelComplete()
		{
			if(_stack.Count>0)
			{
				Scene scene = _stack.Peek();
				scene.LoadComplete();
			}

			StartCoroutine("FadeOut");
		}

		IEnumerator FadeIn()
		{
			yield return new WaitForSeconds(0.5F);
		}
		
		IEnumerator FadeOut()
		{
			yield return new WaitForSeconds(0.5F);
		}
	}

}
