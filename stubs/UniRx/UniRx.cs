// Replacement for UniRx (a library not served here): hands on to System.Reactive; ObservableWWW runs a
// UnityEngine.WWW per subscription and delivers its result on the game's main loop. Only the members the game calls.
using System;
using System.Reactive.Disposables;
using UnityEngine;

namespace UniRx
{
	public static class Observable
	{
		public static IObservable<T> Retry<T>(IObservable<T> source, int retryCount)
		{
			return System.Reactive.Linq.Observable.Retry(source, retryCount);
		}
	}

	public static class ObservableWWW
	{
		public static IObservable<string> Get(string url)
		{
			return Fetch(() => new WWW(url));
		}

		public static IObservable<string> Post(string url, WWWForm form)
		{
			return Fetch(() => new WWW(url, form));
		}

		// Each subscription starts its own request, then looks at it once a frame until it is done.
		static IObservable<string> Fetch(Func<WWW> start)
		{
			return System.Reactive.Linq.Observable.Create<string>(observer =>
			{
				bool disposed = false;
				WWW www = start();
				Action poll = null;
				poll = () =>
				{
					if (disposed) return;
					if (!www.isDone)
						EngineHost.Post(poll);
					else if (!string.IsNullOrEmpty(www.error))
						observer.OnError(new Exception(www.error));
					else
					{
						observer.OnNext(www.text);
						observer.OnCompleted();
					}
				};
				EngineHost.Post(poll);
				return Disposable.Create(() => disposed = true);
			});
		}
	}
}
