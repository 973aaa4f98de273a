// A stand-in for the Unity engine: only the members that the scripts call.
// UNITY_WEB_HOST, when set, points web requests and opened URLs at that scheme, host and port.
using System;
using System.Collections;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum HideFlags
    {
        HideAndDontSave,
    }

    public class MonoBehaviour
    {
        /// <summary>
        /// Runs the routine on a thread-pool thread and only logs an exception, unlike Unity, which
        /// steps coroutines on the main thread once a frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Task.Run(() =>
        {
            try
            {
                Run(routine);
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception);
            }
        });

        private static void Run(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                if (routine.Current is IEnumerator inner)
                {
                    Run(inner);
                }
                else
                {
                    Thread.Sleep(16);
                }
            }
        }
    }

    public class GameObject
    {
        public HideFlags hideFlags;

        public GameObject(string name) { }

        /// <summary>
        /// Makes a component that is not attached to this object, unlike Unity, which attaches it.
        /// </summary>
        public T AddComponent<T>() where T : MonoBehaviour => (T)Activator.CreateInstance(typeof(T), true);
    }

    public sealed class WaitUntil : IEnumerator
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public object Current => null;
        public bool MoveNext() => !predicate();
        public void Reset() { }
    }

    public static class Application
    {
        /// <summary>
        /// Prints the URL instead of opening it in a browser as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine(ToWebHost(url));

        internal static string ToWebHost(string url)
        {
            string webHost = Environment.GetEnvironmentVariable("UNITY_WEB_HOST");
            return string.IsNullOrEmpty(webHost) ? url : webHost.TrimEnd('/') + new Uri(url).PathAndQuery;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text;
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();

        private string url;
        private long responseCode;
        public DownloadHandler downloadHandler = new DownloadHandler();

        public bool isNetworkError;
        public bool isHttpError => responseCode >= 400;

        public static UnityWebRequest Get(string url) => new UnityWebRequest { url = Application.ToWebHost(url) };

        public IEnumerator SendWebRequest()
        {
            Task<HttpResponseMessage> response = client.GetAsync(url);
            yield return new WaitUntil(() => response.IsCompleted);

            if (response.IsFaulted)
            {
                isNetworkError = true;
                downloadHandler.text = "";
                yield break;
            }

            responseCode = (long)response.Result.StatusCode;
            downloadHandler.text = response.Result.Content.ReadAsStringAsync().Result;
        }

        public void Dispose() { }
    }
}
