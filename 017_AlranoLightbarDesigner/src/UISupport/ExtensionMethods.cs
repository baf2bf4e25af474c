/*
 * Adds typed searches over a WPF WindowCollection. Each method keeps only the windows of the type
 * argument with OfType, copies them to a list and scans that list in order, stopping at the first
 * hit.
 */
using System;
using System.Linq;
using System.Windows;
using Alrano.LightbarDesigner.Properties;

namespace Alrano.LightbarDesigner.UISupport
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// TSource appears in no parameter, so callers must give it explicitly, as in
        /// Contains&lt;MyWindow&gt;(w).
        /// </summary>
        public static bool Contains<TSource>(this WindowCollection source, object match)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (match == null)
                throw new ArgumentNullException(Strings.Parameter, Strings.argNullExceptionMessage);
            var windowList = source.OfType<TSource>().ToList();
            for (var i = 0; i < windowList.Count; i++)
            {
                // Equals is the window's own comparison, which is reference equality unless the
                // window type overrides it.
                if (windowList[i].Equals(match))
                    return true;
            }
            return false;
        }

        public static TResult Find<TResult>(this WindowCollection source, Predicate<TResult> match)
        {
            if (source == null)
                throw new ArgumentNullException(Strings.Parameter, Strings.argNullExceptionMessage);
            if (match == null)
                throw new ArgumentNullException(Strings.Parameter, Strings.argNullExceptionMessage);
            var windowList = source.OfType<TResult>().ToList();
            for (var i = 0; i < windowList.Count; i++)
            {
                if (match(windowList[i]))
                    return windowList[i];
            }
            // This is null for reference types. It is returned when the collection is empty, when
            // it holds no window of that type, or when none of those windows matches.
            return default(TResult);
        }
    }
}
