using System;

namespace ZendeNex
{
    public static class Project
    {
        public static ProjectConfig Config = new ProjectConfig();
    }

    public class ProjectConfig
    {
        public string AppPath, ImgPath2, SessionPath, UserName;

        /// <summary>False: the server is there.</summary>
        public bool Offline;

        /// <summary>The config is ready once the page script has set the paths: fn runs deferred.</summary>
        public void AfterConfig(Action fn) { Snsb.Defer(fn); }
    }
}
