// STAND-IN: the desktop analytics SDK that 010's ADPAnalytics and AdpSdkHelper call. The SDK
// can't be had; this one sends nothing: it opens and closes sessions in this process and accepts
// an event (result 0) only for an open session.
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Autodesk.ADPDesktopSDK
{
    /// <summary>
    /// Result codes: 0 done, 1 no such session.
    /// </summary>
    public static class ADPDesktopSDKAPI
    {
        private static readonly ConcurrentDictionary<string, Product> sessions = new ConcurrentDictionary<string, Product>();

        public static int Initialize(Product product, out string sessionId)
        {
            sessionId = Guid.NewGuid().ToString();
            sessions[sessionId] = product;
            return 0;
        }

        /// <summary>
        /// Accepts the event of an open session; nothing leaves this process.
        /// </summary>
        public static int TrackEvent(string? sessionId, Core feature, object? context)
        {
            return sessionId != null && sessions.ContainsKey(sessionId) ? 0 : 1;
        }

        public static int UnInitialize(string? sessionId)
        {
            return sessionId != null && sessions.TryRemove(sessionId, out _) ? 0 : 1;
        }

        /// <summary>
        /// No consent dialog is shown.
        /// </summary>
        public static void DisplayDADialog(string language, bool showIfNeeded, IntPtr windowHandle)
        {
        }

        public static void SetHostProduct(string sessionId)
        {
        }
    }

    /// <summary>
    /// The product a session reports for.
    /// </summary>
    public class Product
    {
        public string? ProductKey { get; set; }
        public string? ProductLineName { get; set; }
        public string? ProductReleaseId { get; set; }
        public string? ProductMasterId { get; set; }
        public string? ProductBuildId { get; set; }
        public string? ProductIdProvider { get; set; }
    }

    /// <summary>
    /// A usage event (feature) and its facets.
    /// </summary>
    public class Core
    {
        private readonly Dictionary<Type, object> facets = new Dictionary<Type, object>();

        public Core(object? parent)
        {
        }

        public enum ScopeEnum { Activity }

        public enum TypeEnum { Component }

        public ScopeEnum Scope { get; set; }

        public TypeEnum Type { get; set; }

        /// <summary>
        /// The event's facet of type T, made on first use.
        /// </summary>
        public T Facet<T>() where T : class, new()
        {
            if (!facets.TryGetValue(typeof(T), out var facet))
            {
                facets[typeof(T)] = facet = new T();
            }
            return (T)facet;
        }
    }
}

namespace Autodesk.ADPDesktopSDK.Facets
{
    /// <summary>
    /// The component an event is about.
    /// </summary>
    public class Component
    {
        public string? ComponentName { get; set; }
        public string? ComponentType { get; set; }
        public Dictionary<string, string> ComponentAttributes { get; } = new Dictionary<string, string>();

        public void SetComponentAttribute(string name, string value) => ComponentAttributes[name] = value;
    }
}
