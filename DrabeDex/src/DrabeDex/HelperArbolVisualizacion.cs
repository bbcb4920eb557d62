/*
 * Searches the WPF visual tree in two directions. GetChild walks down recursively to find an
 * element whose DataContext is the same object as the one given. GetParent walks up to the nearest
 * ancestor of a given type. The downward search writes its hit into a static field, which the
 * public GetChild clears first and returns afterwards, so that result is shared by all callers.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace DrabeDex
{
    public static class HelperArbolVisualizacion
    {
        /// <summary>
        /// Holds the match found by the recursive private GetChild; its value is only meaningful
        /// right after the public GetChild runs.
        /// </summary>
        private static FrameworkElement resultRecursividad;

        public static FrameworkElement GetChild(FrameworkElement startObject, Object dataContext, bool verifyStartObject)
        {
            // Cleared so a match from an earlier call is never returned when this search finds
            // nothing.
            resultRecursividad = null;

            if ((startObject != null) && (dataContext != null))
            {
                // Comparison is by object reference, so an equal-but-distinct data object does not
                // match.
                if (verifyStartObject && (startObject.DataContext == dataContext))
                    resultRecursividad = startObject;
                else
                    GetChild(startObject, dataContext);
            }

            return resultRecursividad;
        }

        private static void GetChild(DependencyObject startObject , Object dataContext)
        {
            
            int elementCount = VisualTreeHelper.GetChildrenCount(startObject);
            for (int i = 0; i < elementCount; i++)
            {
                FrameworkElement child = VisualTreeHelper.GetChild(startObject, i) as FrameworkElement;
                if (child != null && child.DataContext == dataContext)
                {
                    resultRecursividad = child;
                    return;
                }
                else GetChild(VisualTreeHelper.GetChild(startObject, i), dataContext);
            }
        }

        public static FrameworkElement GetParent(FrameworkElement startElement, System.Type type, bool verifyStartElement)
        {
            // With verifyStartElement false the start element itself is skipped and the search
            // begins at its parent.
            FrameworkElement parent = verifyStartElement ? startElement : VisualTreeHelper.GetParent(startElement) as FrameworkElement;
            if ((parent != null) && (!type.IsInstanceOfType(parent)))
            {
                parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
                // The walk stops at the root, or at a parent that is not a FrameworkElement, since
                // the cast yields null; the method then returns null.
                while ((parent != null) && (!type.IsInstanceOfType(parent)))
                {
                    parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
                }
            }
            return parent;
        }
        
    }
}
