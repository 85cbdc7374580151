// Stands in for the presentation library's application-wide display settings (the scene mode is taken, not kept:
// nothing is drawn) and the small enumerations its controls take: how the scene is emphasised (opaque,
// translucent, transparent), which control raised an event, which kind of drawing control a view is and how a
// view is refreshed.
using System;

namespace Xbim.Presentation
{
    public enum SceneMode
    {
        Opaque,
        Translucent,
        Transparent
    }

    public static class ApplicationSettings
    {
        public static bool loadIfcFromCommandLine;

        /// <summary>Nothing is drawn, so the scene mode is not kept.</summary>
        public static void SetSceneMode(SceneMode sceneMode)
        {
        }
    }

    public enum EventsSource
    {
        DrawingControl,
        BluePrintDrawingControl
    }

    public enum DrawingControlTypes
    {
        Default,
        Blueprint
    }

    [Flags]
    public enum DrawingControlModelRefreshOptions
    {
        None = 0,
        FullReload = 1
    }
}
