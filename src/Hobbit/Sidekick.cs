/*
 * Holds shared values: the blank start page, the path of the error page next to the application,
 * and the assembly description, which must be present as an attribute.
 */
using System;
using System.IO;
using System.Reflection;

namespace EvnoRel
{
    public static class Sidekick
    {
        public const string StartPage = "about:blank";

        public static string ErrorPage => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ErrorPage.html");

        public static string GetApplicationDescription() =>
            typeof(Sidekick).Assembly.GetCustomAttribute<AssemblyDescriptionAttribute>().Description;
    }
}
