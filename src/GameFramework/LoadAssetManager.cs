using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GameFramework
{
    /// <summary>
    /// Loads assets by path through the editor's asset database. An asynchronous request loads
    /// one of its assets a frame, in Update, and then calls back with the LoadAssetInfo array
    /// (index i for path i; null where the asset failed to load).
    /// </summary>
    public class LoadAssetManager : Singleton<LoadAssetManager>
    {
        private class AsyncRequest : IProgress
        {
            public string[] paths;
            public LoadAssetInfo[] infos;
            public int loaded;
            public Action<LoadAssetInfo[]> onCompleted;

            public float Progress
            {
                get
                {
                    return paths.Length == 0 ? 1f : (float)loaded / paths.Length;
                }
            }
        }

        private readonly List<AsyncRequest> requests = new List<AsyncRequest>();

        public T LoadAsset<T>(string assetPath) where T : Object
        {
            T asset = AssetDatabase.LoadAssetAtPath<T>(assetPath);
            if (asset == null)
            {
                Debug.LogWarning("LoadAssetManager: cannot load " + assetPath);
            }
            return asset;
        }

        public IProgress LoadAssetsAsync(string[] assetPaths, Action<LoadAssetInfo[]> onCompleted)
        {
            var request = new AsyncRequest { paths = assetPaths, infos = new LoadAssetInfo[assetPaths.Length], onCompleted = onCompleted };
            requests.Add(request);
            return request;
        }

        private void Update()
        {
            // A copy: a callback may start new requests, which begin in the next frame.
            foreach (AsyncRequest request in requests.ToArray())
            {
                if (request.loaded < request.paths.Length)
                {
                    string path = request.paths[request.loaded];
                    Object asset = LoadAsset<Object>(path);
                    request.infos[request.loaded++] = asset == null ? null : new LoadAssetInfo { assetPath = path, assetObject = asset };
                }
                if (request.loaded == request.paths.Length)
                {
                    requests.Remove(request);
                    if (request.onCompleted != null)
                    {
                        request.onCompleted(request.infos);
                    }
                }
            }
        }
    }
}
