// Stand-in for the document shell's ReflectionStudio.Core.PathHelper: the folder the application runs from.
using System;

namespace ReflectionStudio.Core
{
    public static class PathHelper
    {
        public static string ApplicationPath => AppDomain.CurrentDomain.BaseDirectory;
    }
}
