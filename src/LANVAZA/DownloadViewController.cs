using System;
using GameFramework;

namespace LANVAZA
{
    /// <summary>
    /// The view script of UI_Download. No download source is named anywhere in the project, so the
    /// download has nothing to fetch: it is done in Start, which runs the frame after GameStateLogin
    /// has opened the view and set DownloadCompleted.
    /// </summary>
    public class DownloadViewController
    {
        public static Action DownloadCompleted;

        public void Start(CustomView view)
        {
            if (DownloadCompleted != null)
            {
                DownloadCompleted();
            }
        }
    }
}
